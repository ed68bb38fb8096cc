namespace MyAddins.Enums
{
	/// <summary> 数据库类型枚举 </summary>
	public enum DBType
	{
		/// <summary>
		/// Zero is the default, returned when the database type name is unknown.
		/// </summary>
		UnError = 0,//错误
		Access,
		SqlServer 
	}
}
