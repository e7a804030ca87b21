// Stands in for CefSharp.Wpf (Chromium browser control): a plain WPF WebBrowser showing the given address.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
        private readonly WebBrowser m_Browser = new WebBrowser();
        private string m_Address;
        public ChromiumWebBrowser() { Content = m_Browser; Loaded += (s, e) => { IsBrowserInitialized = true; IsBrowserInitializedChanged?.Invoke(this, new DependencyPropertyChangedEventArgs()); }; }
        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;
        public bool IsBrowserInitialized { get; private set; }
        public string Address { get => m_Address; set { m_Address = value; Load(value); } }
        public void Load(string url) { m_Address = url; if (!string.IsNullOrEmpty(url)) m_Browser.Navigate(new Uri(url, UriKind.RelativeOrAbsolute)); }
    }
}
