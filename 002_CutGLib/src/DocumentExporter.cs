using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

[ComVisible(false)] public abstract partial class DocumentExporter
{
	public bool SaveToFile(String _filename)
	{
		Trace.Assert(GetRootAttribute() != null, Messages.GetString(-489848574));
 
		XmlStrWriter.Capacity = 100; //редкий вызов, можно сделать это до работы с потоком
 
		_fileName = _filename;
 
		// With no root entries, or output that LooksLikeOk rejects, nothing is written and false is
		// returned.
		if (GetRootAttribute().GetCount() > 0)
		{
			// The output is built in memory first, so the target is touched only after LooksLikeOk
			// accepts it.
			using(MemoryStream msExc = new MemoryStream())
			using(StreamWriter swExc = xmlStrWriter = new StreamWriter(msExc))
			{
 
				WriteData();
				// Flush pushes buffered text into msExc; without it LooksLikeOk and the copy see
				// incomplete data.
				xmlStrWriter.Flush();
 
				if (LooksLikeOk(msExc))
				{
					if (File.Exists(_fileName)) File.Delete(_fileName);
					using(FileStream fsExc = new FileStream(_filename, FileMode.Create))
					{
						msExc.Seek(0, SeekOrigin.Begin);
						msExc.WriteTo(fsExc);
					}
				}
				else
					return false;
			}
			return true;
		}
		return false;
	}
	public bool WriteToStream(Stream _stream)
	{
		Trace.Assert(GetRootAttribute() != null, Messages.GetString(-489848574));
		XmlStrWriter.Capacity = 100;	//редкий вызов, можно сделать это до работы с потоком
		if (GetRootAttribute().GetCount() > 0)
		{
			using(MemoryStream msExc = new MemoryStream())
			using(StreamWriter swExc = xmlStrWriter = new StreamWriter(msExc))
			{
				WriteData();
				xmlStrWriter.Flush();
				if (LooksLikeOk(msExc))
				{
					msExc.Seek(0, SeekOrigin.Begin);
					msExc.WriteTo(_stream);
				}
				else
					return false;
			}
			return true; 
		}
		return false;
	}		
 
}
