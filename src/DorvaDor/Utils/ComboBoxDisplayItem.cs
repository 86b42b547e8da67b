/*
 * A combo box entry: an integer value paired with its display text.
 */
namespace Utils
{
    public class ComboBoxDisplayItem
    {
        public int ItemValue { get; set; }
        public string ItemDisplayText { get; set; }
    }
}
