/*
 * Packs the listed files into one zip at the highest compression level. The context menu runs it
 * with FilesToZip and ZipFileName.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class ZipTest : MonoBehaviour
{
    public string[] FilesToZip;
    public string ZipFileName;

    public void CompressFiles(string[] files, string zipFileName)
    {
        using (ZipOutputStream outputStream = new ZipOutputStream(File.Create(zipFileName)))
        {
            outputStream.SetLevel(9); // 0 - store only to 9 - means best compression

            byte[] buffer = new byte[4096];

            foreach (string file in files)
            {
                // Only the bare file name is kept, so files with the same name in different
                // folders produce entries with one name.
                var entry = new ZipEntry(Path.GetFileName(file));
                entry.DateTime = DateTime.Now;
                outputStream.PutNextEntry(entry);

                using (FileStream fs = File.OpenRead(file))
                {
                    int sourceBytes;
                    do
                    {
                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                        // The last read returns 0 and writes nothing, which ends the loop.
                        outputStream.Write(buffer, 0, sourceBytes);
                    } while (sourceBytes > 0);
                }
            }
            outputStream.Finish();
            outputStream.Close();
        }
    }

    [ContextMenu("Test Zip")]
    void TestZip()
    {
        CompressFiles(FilesToZip, ZipFileName);
    }
}
