namespace AlriNo
{
	public interface IWavesMeter : IWavesControl
	{
		/// <summary>
		/// Takes an array so several readings reach the meter in one call; no length is fixed here.
		/// </summary>
		void SetMeterValus(float[] values);
	}
}
