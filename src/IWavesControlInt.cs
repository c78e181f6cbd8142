namespace AlriNo
{
	public interface IWavesControlInt : IWavesControl
	{
		event IntValueChangedDelegate ValueChanged;
		int Value { get; set; }
	}
	/// <summary>
	/// The sender is passed so one handler can serve several int controls.
	/// </summary>
	public delegate void IntValueChangedDelegate(IWavesControlInt sender, int value);
}
