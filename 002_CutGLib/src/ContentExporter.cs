using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Has common behavior for all ContentExporters.  Resist putting UI code here. 
/// </summary>
[ComVisible(false)]
public abstract partial class ContentExporter
{
	/// <summary>
	/// Writes text files of all results, eg cut lists.  Can be called many times per Job.
	/// </summary>
	public void Export(String path)
	{
		Trace.Assert(this.Job != null, Resx.GetString("StockResults_JobReqdException"));
		_filePath = path;

		// Clear existing file
		if (File.Exists(_filePath))
		{
			// Deleted even without cuts, so no stale listing survives and a cut-free job leaves no
			// file.
			File.Delete(_filePath);
		}

		// Write a new file
		if (this.Job.CutCount > 0)
		{
			_writer = new StreamWriter(_filePath);

			try
			{
				DoWriteFile();
			}
			finally
			{
				// Releases the file handle even if writing fails; a partial file may remain.
				_writer.Close();
			}
		}
	}

	/// <summary>
	/// As Export to a file, but writes to the given stream
	/// </summary>
	public void Export(Stream s)
	{
		Trace.Assert(this.Job != null, Resx.GetString("StockResults_JobReqdException"));

		if (this.Job.CutCount > 0)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				_writer = new StreamWriter(ms);

				try
				{
					DoWriteFile();
					// Buffered text must reach the memory stream before it is copied out.
					_writer.Flush();
					ms.Seek(0, SeekOrigin.Begin);
					ms.WriteTo(s);
				}
				finally
				{
					_writer.Close();
				}
			}
		}
	}
}
