namespace cymeTo.MethodAlgorithm
{
	/// <summary>
	/// 操作数据基类
	/// </summary>
	public class OutputData:IOData
	{
		/// <summary>
		/// Adds nothing to IOData; exists so instances can be created without arguments.
		/// </summary>
		public OutputData()
		{

		}
	}
}
