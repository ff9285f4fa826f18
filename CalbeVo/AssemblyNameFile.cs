/*
 * Pairs an assembly's raw bytes with its name.
 */
namespace CalbeVo
{
	public class AssemblyNameFile
	{
		#region Constructors

		public AssemblyNameFile() { }

		/// <summary>
		/// Keeps the array reference as given, so later changes to the caller's array show here.
		/// </summary>
		public AssemblyNameFile(byte[] assembly, string assemblyName) : this()
		{
			Assembly = assembly;
			AssemblyName = assemblyName;
		}

		#endregion

		#region [ Proprieties ]

		public byte[] Assembly { get; set; }
		public string AssemblyName { get; set; }

		#endregion
	}
}
