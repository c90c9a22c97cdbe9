using System;
using System.IO;

namespace dbPopulator
{
	/// <summary>
	/// Appends the errors of a run to one log file, dbPopulator.log, in the working directory.
	/// </summary>
	public class FileWriter
	{
		private static FileWriter m_instance = new FileWriter();
		/// <summary>
		/// The path is fixed from the working directory at first use of the class.
		/// </summary>
		private string m_fileName = Path.Combine(Environment.CurrentDirectory, "dbPopulator.log");

		public static FileWriter Instance{
			get{return m_instance;}
		}

		public void WriteToFile(string text)
		{
			// Each call opens, appends and closes the file.
			File.AppendAllText(m_fileName, String.Format("[{0}] {1}\r\n", DateTime.Now, text));
		}
	}
}
