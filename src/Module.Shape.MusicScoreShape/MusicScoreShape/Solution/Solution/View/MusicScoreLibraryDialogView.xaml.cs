/*
 * Code-behind for the score library dialog, bound to the Singleton instance of
 * MusicScoreLibraryDialogVM. It blocks bring-into-view scrolling from its panel and recolours the
 * search box on hover and focus, as the instrument library dialog does.
 */
namespace DalviTra
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// MusicScoreLibraryDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class MusicScoreLibraryDialogView : UserControl
    {
        public MusicScoreLibraryDialogView()
        {
            InitializeComponent();
            // This is the same singleton that MusicScoreShapeManager.GetSolutionVM returns for any
            // name other than the instrument library, so the dialog and the manager share state.
            DataContext = Singleton<MusicScoreLibraryDialogVM>.Instance;
        }

        private void StackPanel_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling the request keeps focus changes inside the panel from scrolling it.
            e.Handled = true;
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover and focus only change brushes; leaving and losing focus restore the light
            // background and a transparent border.
            serchbg.Background = ColorHelper.StringToBrush("#E6E9EF");
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            serchbg.Background = ColorHelper.StringToBrush("#F4F5F9");
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            serchbg.BorderBrush = ColorHelper.StringToBrush("#13C2C2");
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            serchbg.BorderBrush = new SolidColorBrush(Colors.Transparent);
        }
    }
}
