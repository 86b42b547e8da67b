// Stand-in for Prism.Regions.RegionManager (Prism.Wpf): a ContentControl becomes a region through the attached
// property RegionName; RequestNavigate shows in it the view registered under the source name, with its view model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;

namespace Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly Dictionary<string, ContentControl> Regions = new Dictionary<string, ContentControl>();
        private static readonly Dictionary<ContentControl, List<FrameworkElement>> RegionViews = new Dictionary<ContentControl, List<FrameworkElement>>();

        private readonly IUnityContainer _container;

        public RegionManager(IUnityContainer container)
        {
            _container = container;
        }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var host = (ContentControl)element;
            Regions[(string)e.NewValue] = host;
            RegionViews[host] = new List<FrameworkElement>();
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, source, new NavigationParameters());
        }

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            // A region name that no host has registered throws KeyNotFoundException here, unlike
            // Prism, which ends such a navigation as failed without throwing.
            var host = Regions[regionName];
            var context = new NavigationContext(navigationParameters);

            ((host.Content as FrameworkElement)?.DataContext as INavigationAware)?.OnNavigatedFrom(context);

            var views = RegionViews[host];
            var view = views.FirstOrDefault(x => x.GetType().Name == source
                && (x.DataContext as INavigationAware)?.IsNavigationTarget(context) != false);
            if (view == null)
            {
                view = (FrameworkElement)_container.Resolve<object>(source);
                var viewModelName = view.GetType().FullName.Replace(".Views.", ".ViewModels.")
                    + (source.EndsWith("View") ? "Model" : "ViewModel");
                view.DataContext = _container.Resolve(view.GetType().Assembly.GetType(viewModelName, true));
                views.Add(view);
            }

            host.Content = view;
            (view.DataContext as INavigationAware)?.OnNavigatedTo(context);
        }
    }
}
