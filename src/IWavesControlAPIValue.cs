namespace AlriNo
{
	/// <summary>
	/// Values pass as object, so both sides must agree on the runtime type used for each
	/// APIValueType.
	/// </summary>
	public interface IWavesControlAPIValue : IWavesControl
	{
		void SetAPIValue(APIValueType type, object value);

		object GetAPIValue(APIValueType type);
	}
}
