/*
 * Root page that App shows; it only loads its XAML.
 */
using VideoBox.Views;

namespace VideoBox;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
    }
}
