/*
 * Contracts for the custom controls. Every interface here exposes a settable Resolution, and the
 * bool and int variants add a Value with a change event whose delegate passes the control itself
 * as the sender.
 */
using System.Windows;

namespace AlriNo
{
    public delegate void BoolValueChangedDelegate(IWavesControlBool sender, bool value);

    public delegate void IntValueChangedDelegate(IWavesControlInt sender, int value);

    public delegate void GotoHomeDelegate();

    public interface IWavesControl
    {
        double Resolution { get; set; }
    }

    public interface IWavesControlBool : IWavesControl
    {
        event BoolValueChangedDelegate ValueChanged;
        bool Value { get; set; }
    }

    public interface IWavesControlInt : IWavesControl
    {
        event IntValueChangedDelegate ValueChanged;
        int Value { get; set; }
    }

    public interface IWavesControlAPIValue : IWavesControl
    {
        void SetAPIValue(APIValueType type, object value);
        object GetAPIValue(APIValueType type);
    }

    public interface IWavesMeter : IWavesControl
    {
        void SetMeterValus(float[] values);
    }

    public interface IWavesMenuCmd : IWavesMeter
    {
        /// <summary>
        /// IWavesMenuCmd derives from IWavesMeter, so an implementation must also accept meter
        /// value arrays.
        /// </summary>
        int Value { get; set; }
        bool Selected { get; set; }
    }

    public interface IMovePanel : IWavesControl
    {
        event GotoHomeDelegate GotoHome;
        /// <summary>
        /// Has the same name and type as FrameworkElement.Margin, so a control deriving from it
        /// satisfies this member with its inherited property.
        /// </summary>
        Thickness Margin { get; set; }
        bool IsShow { get; set; }
    }
}
