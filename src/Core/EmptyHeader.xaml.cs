/*
 * Forwards a left mouse press on the header to Wnd.DragMove and a click on the close button to
 * Wnd.Close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Album;

namespace Core
{
    /// <summary>
    /// Пустой заголовок окна: за него окно перетаскивается, кнопка его закрывает
    /// </summary>
    public partial class EmptyHeader : UserControl
    {
        /// <summary>
        /// Null until assigned from outside; while it is null, both handlers skip their call
        /// instead of throwing.
        /// </summary>
        public AlbumWindow Wnd { get; set; }

        public EmptyHeader()
        {
            InitializeComponent();
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Wnd?.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Wnd?.Close();
        }
    }
}
