/*
 * Shared OxyPlot colors, plot margins and color sequences for the charts in this library. Most
 * hues come as a Line/Fill pair with identical RGB: the line is fully opaque and the fill is
 * translucent, so filled areas that overlap stay visible.
 */
using System.Collections.Generic;
using OxyPlot;

namespace Pegasus.Client.Core.CommonUI.PlotHelper
{
    public class ChartConstants
    {
        public static readonly OxyColor MostRecentBlueLine = OxyColor.FromArgb(0xff, 25, 167, 254);
        /// <summary>
        /// Same RGB as MostRecentBlueLine, but with alpha 150 of 255, which is about 59 % opaque.
        /// </summary>
        public static readonly OxyColor MostRecentBlueFill = OxyColor.FromArgb(150, 25, 167, 254);

        public static readonly OxyColor PassiveWhite = OxyColor.FromArgb(0xff, 255, 255, 255);

        /// <summary>
        /// The green fill uses alpha 0x7F (127, about half opaque), while the other named fills use
        /// 0x96 (150).
        /// </summary>
        public static readonly OxyColor GreenFill = OxyColor.FromArgb(0x7f, 0x4C, 0xCD, 0x0A);
        public static readonly OxyColor GreenLine = OxyColor.FromArgb(0xff, 0x4C, 0xCD, 0x0A);

        public static readonly OxyColor OrangeFill = OxyColor.FromArgb(0x96, 0xEE, 0x7B, 0x00);
        public static readonly OxyColor OrangeLine = OxyColor.FromArgb(0xff, 0xEE, 0x7B, 0x00);

        public static readonly OxyColor RedFill = OxyColor.FromArgb(0x96, 0xF6, 0x3E, 0x00);
        public static readonly OxyColor RedLine = OxyColor.FromArgb(0xff, 0xF6, 0x3E, 0x00);

        public static readonly OxyColor VioletFill = OxyColor.FromArgb(0x96, 0xB2, 0x66, 0xFF);
        public static readonly OxyColor VioletLine = OxyColor.FromArgb(0xff, 0xB2, 0x66, 0xFF);

        public static readonly OxyColor YellowLine = OxyColor.FromArgb(0xff, 0xCC, 0xCC, 0x00);
        public static readonly OxyColor YellowFill = OxyColor.FromArgb(0x96, 0xCC, 0xCC, 0x00);

        public static readonly OxyColor PinkLine = OxyColor.FromArgb(0xff, 255, 182, 193);
        public static readonly OxyColor PinkFill = OxyColor.FromArgb(0x96, 255, 182, 193);

        public static readonly OxyColor BackgroundColor = OxyColor.FromArgb(0xff, 255, 255, 255);
        public static readonly OxyColor TextColor = OxyColor.FromArgb(0xff, 52, 69, 80);


        /// <summary>
        /// OxyThickness takes left, top, right and bottom. This leaves 50 units on the left and
        /// bottom, where ChartObjectFactory places its two axes, and none on the top or right.
        /// </summary>
        public static readonly OxyThickness Margins = new OxyThickness(50, 0, 0, 50);

        /// <summary>
        /// Same ARGB value as MostRecentBlueLine. HoveredBlueLine changes only the green channel,
        /// while UnselectedBlueLine is lighter in both red and green.
        /// </summary>
        public static readonly OxyColor SelectedBlueLine = OxyColor.FromArgb(0xff, 25, 167, 254);
        public static readonly OxyColor UnselectedBlueLine = OxyColor.FromArgb(0xff, 101, 195, 254);
        public static readonly OxyColor HoveredBlueLine = OxyColor.FromArgb(0xff, 25, 205, 254);

        public static readonly IList<OxyColor> SeriesOxyColors = new List<OxyColor>
        {
            GreenLine,
            YellowLine,
            RedLine,
            VioletLine,
            OrangeLine
        };
        /// <summary>
        /// ColorFillList and ColorLineList are parallel lists. Index i in both gives the same hue,
        /// so index 2 is RedFill and RedLine. Each holds five entries, so an index must stay below
        /// 5.
        /// </summary>
        public static readonly List<OxyColor> ColorFillList = new List<OxyColor>
        {
            GreenFill, YellowFill, RedFill, VioletFill, OrangeFill
        };
        public static readonly List<OxyColor> ColorLineList = new List<OxyColor>
        {
            GreenLine, YellowLine, RedLine, VioletLine, OrangeLine
        };
    }
}
