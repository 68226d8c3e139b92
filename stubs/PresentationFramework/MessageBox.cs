// Stand-in for WPF's System.Windows.MessageBox (PresentationFramework), which Mono does not have:
// the one member KtimaDGM calls, handing on to the WinForms message box.
namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            System.Windows.Forms.MessageBox.Show(messageBoxText);
        }
    }
}
