/*
 * Defines gauge contracts. IGauge pairs an IGaugeCalculation calculator with a Move method that
 * takes a target value. ICircleGauge adds the circle and movable meter sector shapes, state icons
 * with their canvases, the datum format and unit text, label and pointer switches, a below-peak
 * threshold, and stage handling. Stages can be set as plain values or as value–label pairs,
 * updated, and read back as an array.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using dalnetix.UI.Shape;

namespace dalnetix.UI.Components.Meter
{
    public interface IGauge
    {
        IGaugeCalculation Calculator
        {
            get;
            set;
        }

        void Move(double to);
    }

    public interface ICircleGauge : IGauge
    {
        CircleSector Circle
        {
            get;
            set;
        }

        MovableCircleSector Meter
        {
            get;
            set;
        }

        Canvas[] StateAreaIcons
        {
            get;
        }

        string StateIcon1
        {
            get;
            set;
        }

        string StateIcon2
        {
            get;
            set;
        }

        string DatumFormat
        {
            get;
            set;
        }

        string Unit
        {
            get;
            set;
        }

        bool BoundLabelsVisible
        {
            get;
            set;
        }

        bool UsePointer
        {
            get;
            set;
        }

        byte BelowPeakThreshold
        {
            get;
            set;
        }

        bool ScaleStages
        {
            get;
            set;
        }

        void SetStages(params double[] values);

        /// <summary>
        /// This overload pairs each stage value with a string, whereas the double-only overload
        /// gives values alone.
        /// </summary>
        void SetStages(params KeyValuePair<double, string>[] values);

        void UpdateStages(params double[] values);

        double[] GetStages();
    }
}
