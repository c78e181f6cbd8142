namespace AlriNo
{
	public interface IWavesControlBool : IWavesControl
	{
		/// <summary>
		/// Subscribers hear of Value changes through this event instead of polling Value.
		/// </summary>
		event BoolValueChangedDelegate ValueChanged;
		bool Value { get; set; }
	}
}
