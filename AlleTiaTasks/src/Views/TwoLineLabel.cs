/*
 * Label subclass whose empty constructor adds nothing to Label.
 */
using Xamarin.Forms;

namespace AlleTia.Tasks.Views
{
    public class TwoLineLabel : Label
    {
        public TwoLineLabel()
        {
        }
    }
}
