/*
 * A Label that shows at most Lines lines; -1 leaves the platform's default.
 */
using Xamarin.Forms;

namespace MileTro.Services
{
    public class MultiLineLabel : Label
    {
        public static readonly BindableProperty LinesProperty =
            BindableProperty.Create(nameof(Lines), typeof(int), typeof(MultiLineLabel), -1);

        public int Lines
        {
            get { return (int)GetValue(LinesProperty); }
            set { SetValue(LinesProperty, value); }
        }
    }
}
