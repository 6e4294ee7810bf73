/*
 * Reads files from a Garp server over a GarpSocket by exchanging request and reply packages. The
 * calls are an open-style request answered with a length, an open that yields a file number,
 * repeated reads that each return one chunk, and a close. The shared path field is the base
 * directory for relative names. It is set directly or filled from the "paths" table by
 * GetPicturePath or GetPDFFakturaPath, and GetServerFile calls GetPicturePath when path is empty.
 * GetServerFile checks the size, opens the file, reads until an empty chunk, closes in a finally
 * block and decrypts names ending in .encr. The image methods probe a list of extensions and
 * record the one found in fileType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace AlriTec {




    /// <summary>
    /// Each instance carries mutable path and fileType, which every relative call and image probe
    /// reads or overwrites.
    /// </summary>
    public class McFileIo : IDisposable
    {
        GarpSocket socket;
        private string companyId = string.Empty;
        /// <summary>
        /// Base directory placed before relative names, joined with
        /// socket.OSGarpDirectorySeparator; it stays null until assigned or loaded from the paths
        /// table.
        /// </summary>
        public string path;
        /// <summary>
        /// Extension, with its leading dot, of the last image found by GetImage or GetImage2; it is
        /// left unchanged when no extension matches.
        /// </summary>
        public string fileType;

        public McFileIo(GarpSocket socket)
        {
            this.socket = socket;
            companyId = socket.sessionId;
        }

        /// <summary>
        /// Only suppresses finalization; the socket is neither closed nor disposed here.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// pathType is not stored, so the instance ends up in the same state as with the
        /// one-argument constructor.
        /// </summary>
        public McFileIo(GarpSocket socket, int pathType)
        {
            this.socket = socket;
            companyId = socket.sessionId;
        }

        /// <summary>
        /// Tries id plus each extension in order, relative to path, through OpenServerFile and
        /// returns the first file that opens; with id "12" it probes "12.jpg" first, then "12.png",
        /// and so on, returning null if none opens.
        /// </summary>
        public async Task<byte[]> GetImage2(string id)
        {
            byte[] result = null;
            string[] extensions = [".jpg", ".png", ".svg", ".bmp"];
            foreach (string element in extensions)
            {
                result = null;
                short filenumber = await OpenServerFile("" + id + element, true).ConfigureAwait(true);
                if (filenumber != -1)
                {
                    result = await ReadServerFileAsync(filenumber).ConfigureAwait(true);
                    await CloseServerFile(filenumber);
                    fileType = element;
                    break;
                }
                else if (result != null)
                {
                    fileType = element;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Same probing as GetImage2, but the open and read packages are built inline and the read
        /// package also gets the file name; the full name is path, separator, id and extension.
        /// </summary>
        public async Task<byte[]> GetImage(string id)
        {
            byte[] result = null;
            string[] extensions = [".jpg", ".png", ".svg", ".bmp"];
            short filenumber = -1;
            string fileName;
            foreach (string element in extensions)
            {
                result = null;
                fileName = path + socket.OSGarpDirectorySeparator + "" + id + element;
                FileOpenPackage openfile = new();
                try
                {
                    openfile.setBol(socket.company);
                    openfile.SetFNM(fileName);
                    await socket.TransactAsync(openfile, openfile).ConfigureAwait(true);
                    // GetFileNo gives -1 when nothing was opened; an exception leaves filenumber
                    // at its previous value, which is -1 because any earlier success breaks out of
                    // the loop.
                    filenumber = openfile.GetFileNo();
                }
                catch (Exception es)
                {
                    Console.WriteLine("Błąd otwarcia pliku:" + es.Message);
                }

                if (filenumber != -1)
                {
                    FileReadPackage readpack = new();
                    readpack.setBol(socket.company);
                    readpack.setFNR(filenumber);
                    readpack.SetFNM(fileName);
                    using MemoryStream stream = new();
                    // The same package is sent and receives the reply; reading repeats until a
                    // reply carries a null or empty sucBUF, which ends the file, and each
                    // non-empty chunk is appended in arrival order.
                    do
                    {
                        await socket.TransactAsync(readpack, readpack).ConfigureAwait(true);
                        if (readpack.sucBUF != null && readpack.sucBUF.Length > 0)
                            stream.Write(readpack.sucBUF, 0, readpack.sucBUF.Length);
                    } while (readpack.sucBUF != null && readpack.sucBUF.Length > 0);

                    result = stream.ToArray();
                    await CloseServerFile(filenumber);
                    fileType = element;
                    break;
                }
                else if (result != null)
                {
                    fileType = element;
                    break;
                }
            }

            return result;
        }


        public string GetServerPath()
        {
            return path;
        }

        /// <summary>
        /// Looks up the record keyed by the company prefix plus PDF_FAKTURA and sets path to
        /// trimmed PATH_PATH followed by trimmed PATH_PATHT; if the key is absent, path keeps its
        /// old value.
        /// </summary>
        public async Task GetPDFFakturaPath() 
        {
            GarpDataSet gds = await GarpTable.InitTableAsync(socket, "paths", new List<string> { "PATH_PATH", "PATH_PATHT" });
            if (await gds.FindKey("0-0-0-44-" + socket.company + "PDF_FAKTURA").ConfigureAwait(true))
            {
                path = gds.GetFieldByName("PATH_PATH").Value().Trim();
                path = path + gds.GetFieldByName("PATH_PATHT").Value().Trim();

            }
        }

        /// <summary>
        /// Two lookups: the first record found for the company prefix supplies PATH_ID, and the
        /// record at prefix plus that id supplies the path, built as in GetPDFFakturaPath; if
        /// either lookup fails, path is unchanged.
        /// </summary>
        public async Task GetPicturePath()
        {
            GarpDataSet gds = await GarpTable.InitTableAsync(socket, "paths", new List<string> { "PATH_TYPE", "PATH_PATH", "PATH_PATHT", "PATH_ID" }).ConfigureAwait(true);
            if (await gds.Find("0-0-0-44-" + socket.company).ConfigureAwait(true))
            {
                string pathId = gds.GetFieldByName("PATH_ID").Value();
                if (await gds.Find("0-0-0-44-" + socket.company + pathId).ConfigureAwait(true))
                {
                    path = gds.GetFieldByName("PATH_PATH").Value().Trim();
                    path = path + gds.GetFieldByName("PATH_PATHT").Value().Trim();
                }
            }
        }


        /// <summary>
        /// If the company-prefix record has a non-empty PATH_TYPNAM, the same key is looked up
        /// again with an empty suffix; otherwise the key plus PICTURES is tried. Path is set only
        /// when the record found also has a non-empty PATH_TYPNAM.
        /// </summary>
        private async Task InitPaths()
        {
            GarpDataSet gds = await GarpTable.InitTableAsync(socket, "paths", new List<string> { "PATH_PATH", "PATH_PATHT", "PATH_TYPNAM" });
            if (await gds.FindKey("0-0-0-44-" + socket.company))
            {
                string typeName = "PICTURES";
                if (await gds.FindKey("0-0-0-44-" + socket.company) && !string.IsNullOrEmpty(gds.GetFieldByName("PATH_TYPNAM").Value()))
                    typeName = "";
                if (await gds.FindKey("0-0-0-44-" + socket.company + typeName) && !string.IsNullOrEmpty(gds.GetFieldByName("PATH_TYPNAM").Value()))
                {
                    path = gds.GetFieldByName("PATH_PATH").Value().Trim();
                    path = path + gds.GetFieldByName("PATH_PATHT").Value().Trim();
                }
            }
        }
        /// <summary>
        /// Returns the server file number, or -1 when the server gives none or the transaction
        /// throws; with relative set, path and the separator are put in front of the name first.
        /// </summary>
        public async Task<short> OpenServerFile(string filename, bool relative)
        {
            short result = -1;
            if (relative)
                filename = path + socket.OSGarpDirectorySeparator + filename;
            FileOpenPackage openfile = new();
            try
            {
                openfile.setBol(socket.company);
                openfile.SetFNM(filename);
                await socket.TransactAsync(openfile, openfile).ConfigureAwait(true);
                result = openfile.GetFileNo();
            }
            catch (Exception es)
            {
                Console.WriteLine("Błąd otwarcia pliku:" + es.Message);
            }
            return result;
        }

        /// <summary>
        /// There is no error handling here, so a failing transaction propagates to the caller.
        /// </summary>
        public async Task CloseServerFile(short filenumber)
        {

            FileClosePackage closePackage = new();
            closePackage.setBol(socket.company);
            closePackage.setFNR(filenumber);
            await socket.TransactAsync(closePackage, closePackage).ConfigureAwait(true);
        }

        /// <summary>
        /// Sends a hand-filled open package, takes the reply into a FileLengthPackage and returns
        /// its iLgd; any exception, including a name longer than the sicFNM buffer, yields -1.
        /// </summary>
        public async Task<int> GetServerFileSize(string filename, bool relative)
        {
            int result = -1;
            try
            {
                if (relative)
                    filename = path + socket.OSGarpDirectorySeparator + filename;
                FileOpenPackage openfile = new();

                FileLengthPackage lengthPackage = new();

                openfile.si0Fn1 = 0x43;
                openfile.si0Fn2 = 0x5A;
                byte[] nameBytes;
                try
                {
                    // The name is encoded as ISO-8859 first; UTF-8 is used only if that encoding
                    // throws.
                    nameBytes = Utils.CpISO8859Encoding.GetBytes(filename);
                }
                catch (Exception ei)
                {
                    nameBytes = Utils.Utf8Encoding.GetBytes(filename);
                    Console.WriteLine("Bład przy ładowaniu pliku : " + ei.Message);
                }
                Array.Copy(nameBytes, 0, openfile.sicFNM, 0, nameBytes.Length);
                // The fixed-width name field is padded with spaces from the end of the name to its
                // full length.
                GarpUtilities.Fill(openfile.sicFNM, nameBytes.Length, openfile.sicFNM.Length, (byte)0x20);

                openfile.FillBlankRight(socket.company, openfile.si0Bol);

                openfile.sicFMO = 0x01;

                await socket.TransactAsync(openfile, lengthPackage).ConfigureAwait(true);

                result = lengthPackage.iLgd;
                lengthPackage = null;

            }
            catch (Exception eg)
            {
                Console.WriteLine("Bład przy pobieraniu długości pliku : " + eg.Message);
            }
            return result;
        }

        /// <summary>
        /// Collects every chunk for an already open file number until an empty or null buffer
        /// arrives; the file is not closed here, so callers must close it. Errors are logged and
        /// rethrown.
        /// </summary>
        public async Task<byte[]> ReadServerFileAsync(short filenumber)
        {

            try
            {
                FileReadPackage readpack = new();
                byte[] asbyte = Array.Empty<byte>();
                readpack.setBol(socket.company);
                readpack.setFNR(filenumber);
                using MemoryStream stream = new();
                do
                {
                    await socket.TransactAsync(readpack, readpack).ConfigureAwait(true);
                    if (readpack.sucBUF != null && readpack.sucBUF.Length > 0)
                        stream.Write(readpack.sucBUF, 0, readpack.sucBUF.Length);
                } while (readpack.sucBUF != null && readpack.sucBUF.Length > 0);

                asbyte = stream.ToArray();
                return asbyte;
            }
            catch (Exception es)
            {
                Console.WriteLine(es.Message);
                throw;
            }

            return Array.Empty<byte>();

        }

        /// <summary>
        /// Overload chain: leaving out the relative flag means an absolute name, and the next
        /// overload passes pathType 0.
        /// </summary>
        public async Task<byte[]> GetServerFile(string fileName)
        {
            byte[] result = await GetServerFile(fileName, false).ConfigureAwait(true);
            return result;
        }

        public async Task<byte[]> GetServerFile(string fileName, bool relative)
        {
            byte[] result = await GetServerFile(fileName, relative,0).ConfigureAwait(true);
            return result;
        }
        /// <summary>
        /// Returns the file bytes, or null when the size is not positive or the file cannot be
        /// opened; when path is empty, the picture path is loaded first.
        /// </summary>
        public async Task<byte[]> GetServerFile(string fileName, bool relative, int pathType)
        {
            byte[] result = null;
            int blength = 0;
            if (string.IsNullOrEmpty(path))
                await GetPicturePath().ConfigureAwait(true);
            blength = await GetServerFileSize(fileName, relative).ConfigureAwait(true);
            // Only a size of exactly 0 on an .encr name starts the fallback, while a -1 failure
            // does not. The size is asked once more, and if it is still not positive the
            // five-character .encr suffix is cut, so report.pdf.encr becomes report.pdf, and that
            // plain name is measured.
            if (blength == 0 && fileName.EndsWith(".encr"))
            {
                blength = await GetServerFileSize(fileName, relative).ConfigureAwait(true);
                if (blength <= 0)
                {
                    fileName = fileName.Remove(fileName.Length - 5);
                    blength = await GetServerFileSize(fileName, relative).ConfigureAwait(true);
                }
            }

            if (blength > 0)
            {
                short filenumber = await OpenServerFile(fileName, relative).ConfigureAwait(true);
                if (filenumber != -1)
                {
                    try
                    {
                        result = await ReadServerFileAsync(filenumber).ConfigureAwait(true);
                    }
                    finally
                    {
                        await CloseServerFile(filenumber).ConfigureAwait(true);
                    }
                    // The test uses the final name, so after a fallback to the plain name the
                    // bytes are returned without decryption.
                    if (fileName.EndsWith(".encr"))
                    {
                        McCrypto crypto = new McCrypto();
                        crypto.decrypt(result);
                    }
                }
            }
            return result;
        }


        public async Task<bool> ServerFileExist(string fileName, bool relative)
        {
            bool result = await ServerFileExist(fileName, relative, 0).ConfigureAwait(true);
            return result;
        }

        /// <summary>
        /// Uses the same size check and .encr fallback as GetServerFile but does not load path when
        /// it is empty; a file of length 0 counts as missing.
        /// </summary>
        public async Task<bool> ServerFileExist(string fileName, bool relative, int pathType)
        {
            int blength = 0; 
            blength = await GetServerFileSize(fileName, relative).ConfigureAwait(true);
            if (blength == 0 && fileName.EndsWith(".encr"))
            {
                blength = await GetServerFileSize(fileName, relative).ConfigureAwait(true);
                if (blength <= 0)
                {
                    fileName = fileName.Remove(fileName.Length - 5);
                    blength = await GetServerFileSize(fileName, relative).ConfigureAwait(true);
                }
            }
            return (blength > 0);
        }

    }
}
