/*
 * Zips a list of files into one archive as a MultithreadedJob, recording any failure in Error and
 * ErrorMessage instead of throwing. CompressFiles stores the inputs and starts the job, and
 * ThreadFunction then runs DoZip.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class CompressTaskMT : MultithreadedJob {
    private string[] FilesToZip;
    private string OutputZip;

    public bool Error = false;
    public string ErrorMessage;

    private void DoZip() {
        Error = false;
        try {
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(OutputZip))) {
                zipOutputStream.SetLevel(9);
                byte[] buffer = new byte[4096];
                // Level 9 is the strongest compression. Each entry is named by the file name
                // alone, without its folder, and is stamped with the current time.
                foreach (string file in FilesToZip) {
                    var entry = new ZipEntry(Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entry);

                    using (FileStream fs = File.OpenRead(file)) {
                        int sourceBytes;
                        // The file is copied in 4096-byte chunks. The final read returns 0 and
                        // writes nothing, which ends the loop.
                        do {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            zipOutputStream.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                }
                zipOutputStream.Finish();
                zipOutputStream.Close();
            }
        }
        catch (Exception ex) {
            Error = true;
            // Type, message and stack trace are kept so callers can log them after waiting on the
            // job.
            ErrorMessage = ex.GetType().ToString() + " " + ex.Message + " " + ex.StackTrace;
        }
    }

    protected override void ThreadFunction() {
        DoZip();
    }

    /// <summary>
    /// Starts only when the previous job is done; otherwise it returns false, drops the request and
    /// leaves the stored inputs unchanged.
    /// </summary>
    public bool CompressFiles(string[] filesToZip, string outputZip) {
        if (IsDone) {
            FilesToZip = filesToZip;
            OutputZip = outputZip;

            StartJob();

            return true;
        }
        else return false;
    }
}
