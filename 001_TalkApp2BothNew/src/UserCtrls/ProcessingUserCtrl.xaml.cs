/*
 * A content view whose whole layout comes from its compiled XAML, with no added behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalkApp2BothNew.UserCtrls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessingUserCtrl : ContentView
    {
        public ProcessingUserCtrl()
        {
            // Builds the children declared in XAML; they don't exist before this call.
            InitializeComponent();
        }

    }
}
