/*
 * Declares gauge enums for calibration mode, color set and scaling trend, and two interfaces.
 * IGaugeCalibration holds the boundary, range, pitch and scale-factor settings, reports whether
 * scaling up or down is allowed, and raises ChangeEvent with MeterEventArgs. IGaugeCalculation
 * extends it with flags for values beyond the lower or upper bound or oscillating, and a Calculate
 * method that maps an input value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using dalnetix.UI.Shape;

namespace dalnetix.UI.Components.Meter
{
    public enum CalibrationMode : byte
    {
        Static,
        Dynamic,
        Oscillating,
        Gradual
    }

    public enum ColorSet : byte
    {
        Gradient,
        Signal,
        InverseSignal
    }

    public enum MeterScalingTrend : byte
    {
        Constant,
        Degression,
        Progression
    }

    public interface IGaugeCalibration
    {
        event EventHandler<MeterEventArgs> ChangeEvent;

        double StartBoundary { get; set; }
        double LowerBound { get; set; }
        double UpperBound { get; set; }
        double Range { get; set; }

        double Pitch { get; }

        double ScaleFactor { get; set; }

        bool MayScale { get; }
        bool MayDecreaseScale { get; }
        bool MayIncreaseScale { get; }

        bool CalibrationChanged { get; }

        void Calibrate(double value);
    }

    public interface IGaugeCalculation : IGaugeCalibration
    {
        bool BoundExceeded { get; }
        bool IsBeyondLowerBound { get; }
        bool IsBeyondUpperBound { get; }

        bool IsOscillating { get; }

        double Calculate(double value);
    }
}
