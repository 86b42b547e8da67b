/*
 * Keeps a program entry as a record of raw strings for binding. Update replaces the whole record
 * through SetProperty, which raises a change for Source only, not for Id, and raises nothing when
 * given the same record object.
 */
using Prism.Mvvm;

namespace DorvaDor.ViewModels
{
    public class ProgramItem : BindableBase
    {
        private ProgramItemDto _source;

        public ProgramItem(ProgramItemDto source)
        {
            _source = source;
        }

        public int Id => Source.Id;

        public ProgramItemDto Source
        {
            get { return _source; }
            private set { SetProperty(ref _source, value); }
        }

        public void Update(ProgramItemDto dto)
        {
            Source = dto;
        }
    }

    public class ProgramItemDto
    {
        public int Id { get; set; }
        public string State { get; set; }
        public string StartHours { get; set; }
        public string StartMinutes { get; set; }
        public string StopHours { get; set; }
        public string StopMinutes { get; set; }
        public string Day { get; set; }
        public string Month { get; set; }
        public string Year { get; set; }
    }
}
