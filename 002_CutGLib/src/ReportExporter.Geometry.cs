#define TRACE
using System;
using System.IO;

[System.Runtime.InteropServices.ComVisible(false)]
public abstract partial class ReportExporter {

    /// <summary>
    /// Output is built in memory first, so the target file is replaced only when the generated data
    /// passes the check; otherwise an existing file stays as it was. Returns true when the file was
    /// written, and false without touching the file when the mesh has no facets or the check fails.
    /// </summary>
    public bool SaveToFile(String outputFileName) {
        System.Diagnostics.Trace.Assert(GetMesh() != null, Messages.GetSystemErrorString(1160397365));
        this.vertexCoords.Capacity = 100;
        this.outputFileName = outputFileName;
        if (GetMesh().GetNrFacets() > 0) {
            MemoryStream memStream = new MemoryStream();
            try {
                // CalcGeometry writes through this field, so it must be set before the call.
                StreamWriter writer = this.writer = new StreamWriter(memStream);
                try {
                    CalcGeometry();
                    // Flush before the check so the memory stream holds all written text.
                    this.writer.Flush();
                    if (ContainsProdgeometryData(memStream)) {
                        if (File.Exists(this.outputFileName)) {
                            File.Delete(this.outputFileName);
                        }
                        FileStream outputStream = new FileStream(outputFileName, FileMode.Create);
                        try {
                            memStream.Seek(0, SeekOrigin.Begin);
                            memStream.WriteTo(outputStream);
                        } finally {
                            outputStream.Dispose();
                        }
                    } else {
                        return false;
                    }
                } finally {
                    if (writer != null) {
                        ((IDisposable)writer).Dispose();
                    }
                }
            } finally {
                memStream.Dispose();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same buffering and result as SaveToFile: the caller's stream receives data only when the check
    /// passes, and it is not closed here.
    /// </summary>
    public bool WriteToStream(Stream stream) {
        System.Diagnostics.Trace.Assert(GetMesh() != null, Messages.GetSystemErrorString(1160397365));
        this.vertexCoords.Capacity = 100;
        if (GetMesh().GetNrFacets() > 0) {
            MemoryStream memStream = new MemoryStream();
            try {
                StreamWriter writer = this.writer = new StreamWriter(memStream);
                try {
                  CalcGeometry();
                  this.writer.Flush();
                  if (ContainsProdgeometryData(memStream)) {
                      memStream.Seek(0, SeekOrigin.Begin);
                      memStream.WriteTo(stream);
                  } else {
                      return false;
                  }
                } finally {
                    if (writer != null) {
                        ((IDisposable)writer).Dispose();
                    }
                }
            } finally {
                memStream.Dispose();
            }
            return true;
        }
        return false;
    }

}
