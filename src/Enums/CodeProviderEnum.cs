namespace MyAddins.Enums
{
	/// <summary> 语言枚举 </summary>
	public enum CodeProviderEnum
	{
		/// <summary>
		/// Zero is the default, returned when the language name is unknown.
		/// </summary>
		UnError = 0,//错误
		CSharp,
		VB,
		JSharp
	}
}
