/*
 * Loads the shared resource dictionary from a XAML component on first access and caches it in a
 * static field, so every later caller gets the same instance.
 */
using System;
using System.Windows;
namespace TALDEZA.TaldeTro
{
    public static class SharedDictionaryManager
    {
        static ResourceDictionary _sharedDictionary = null;
        public static ResourceDictionary SharedDictionary
        {
            get
            {
                if (_sharedDictionary == null)
                {
                    var uri = new Uri("/TaldeTro;component/Resources/AllResources.xaml", UriKind.Relative);
                    _sharedDictionary = (ResourceDictionary)Application.LoadComponent(uri);
                }
    
                return _sharedDictionary;
            }
        }
    }
}
