/*
 * Shared UI constants: font sizes scaled from the platform's named Label sizes, a fixed colour
 * palette and three row heights. The fields are static readonly, so each value is computed once,
 * when its class is first used.
 */
using Xamarin.Forms;

namespace AlleTia.Tasks.Statics
{
    public static class FontSizes
    {
        /// <summary>
        /// Device-dependent; if Small resolves to 14, this holds 16.8 for the app's lifetime.
        /// </summary>
        public static readonly double _120PercentOfSmall = Device.GetNamedSize(NamedSize.Small, typeof(Label)) * 1.2;
        /// <summary>
        /// Large multiplied by 1.5, e.g. 20 gives 30.
        /// </summary>
        public static readonly double _150PercentOfLarge = Device.GetNamedSize(NamedSize.Large, typeof(Label)) * 1.5;
    }

    public static class Palette
    {
        public static readonly Color _001 = Color.FromHex("#1565C0");
        public static readonly Color _002 = Color.FromHex("#0D47A1");
        public static readonly Color _006 = Color.FromHex("#424242");
        public static readonly Color _007 = Color.FromHex("#757575");
        public static readonly Color _018 = Color.FromHex("#1565C0");
        public static readonly Color _019 = Color.FromHex("#ECEFF1");
    }

    public static class RowSizes
    {
        public static readonly double LargeRowHeightDouble = 60.0;
        /// <summary>
        /// The cast truncates, so 60.0 yields 60; a fractional height would lose its fraction.
        /// </summary>
        public static int LargeRowHeightInt { get { return (int)LargeRowHeightDouble; } }

        public static readonly double MediumRowHeightDouble = 44.0;
        public static int MediumRowHeightInt { get { return (int)MediumRowHeightDouble; } }

        public static readonly double SmallRowHeightDouble = 30.0;
        public static int SmallRowHeightInt { get { return (int)SmallRowHeightDouble; } }
    }
}
