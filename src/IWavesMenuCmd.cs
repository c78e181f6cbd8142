namespace AlriNo
{
	/// <summary>
	/// Derives from IWavesMeter, so a menu command also accepts SetMeterValus arrays.
	/// </summary>
	public interface IWavesMenuCmd : IWavesMeter
	{
		int Value { get; set; }
		bool Selected { get; set; }
	}
}
