/*
 * Runs an external xz executable from the assembly's folder to compress and decompress files. It
 * also wraps that for ENI data held as byte arrays. CompressEniFile and DeCompressEniFile write
 * the bytes to a fixed file name in the temp directory, call Compress or DeCompress on it, read
 * the result file back and delete both files. Compress only logs a failing exit code, while
 * DeCompress throws. Both wrapper methods catch any exception, log it with the OS version and
 * return an empty array instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.Fieldbus.VPEtherCAT.Packer
{
    internal static class VPXzConnectorExe
    {
        private const string CompressedExtension = ".xz";
        private const string DeCompressedExtension = ".uz";
        private const string PackerFileName = "xz.exe";
        private const string PackerFileName_i486 = "xzi486.exe";

        public static void Compress(string fileName)
        {
            // The xz process runs with the folder that holds the running assembly as its working
            // directory.
            string strDatePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // User Process erzeugen
            var externProgram = new Process();
            externProgram.StartInfo.WorkingDirectory = strDatePath;
            // On a 32-bit OS the i486 build is started; on a 64-bit OS the default xz.exe is
            // started.
            if (!Environment.Is64BitOperatingSystem)
                externProgram.StartInfo.FileName = PackerFileName_i486;
            else
                externProgram.StartInfo.FileName = PackerFileName;

            VPLoggingFunctions.Debug(null, string.Format("Kompriemierung läuft: Folder: {0} FileName: {1}"
                , externProgram.StartInfo.WorkingDirectory, externProgram.StartInfo.FileName));

            // Redirecting the streams requires UseShellExecute to be false. Stderr is read below
            // when the exit code signals an error.
            externProgram.StartInfo.RedirectStandardOutput = true;
            externProgram.StartInfo.RedirectStandardError = true;
            externProgram.StartInfo.RedirectStandardInput = true;
            externProgram.StartInfo.UseShellExecute = false;
            // xz options: LZMA2 with a 64 KiB dictionary, keep the input file, and name the output
            // after the input plus ".xz", so "eniTemp.eni" becomes "eniTemp.eni.xz".
            externProgram.StartInfo.Arguments = "--lzma2=dict=64KiB -k \"" + fileName + "\" --keep --suffix=.xz";
            externProgram.StartInfo.CreateNoWindow = true;
            externProgram.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            externProgram.Start();
            // Blocks until xz ends, so on success the output file exists when this method returns.
            externProgram.WaitForExit();
            // A positive exit code is only logged, together with xz's error text and the OS
            // version. The caller is not told and notices the failure only when the output file is
            // missing.
            if (externProgram.ExitCode > 0)
            {
                var errMg = externProgram.StandardError.ReadToEnd();
                var message = string.Format("Error during Conversion of File {0}\\n\\r{1}", fileName, errMg);
                message += string.Format("\\n\\r{0} - {1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Platform);
                VPLoggingFunctions.Error(null, message);
            }
        }

        public static void DeCompress(string fileName)
        {
            string strDatePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // User Process erzeugen
            var externProgram = new Process();
            externProgram.StartInfo.WorkingDirectory = strDatePath;
            if (!Environment.Is64BitOperatingSystem)
                externProgram.StartInfo.FileName = PackerFileName_i486;
            else
                externProgram.StartInfo.FileName = PackerFileName;

            externProgram.StartInfo.RedirectStandardOutput = true;
            externProgram.StartInfo.RedirectStandardError = true;
            externProgram.StartInfo.RedirectStandardInput = true;
            externProgram.StartInfo.UseShellExecute = false;
            // Decompresses without the keep option; xz derives the output name from the input name
            // and the given suffix.
            externProgram.StartInfo.Arguments = "-d \"" + fileName + "\" --suffix=.uz";
            externProgram.StartInfo.CreateNoWindow = true;
            externProgram.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            externProgram.Start();
            externProgram.WaitForExit();

            // Unlike Compress, a positive exit code throws here and includes xz's error text.
            if (externProgram.ExitCode > 0)
            {
                var errMg = externProgram.StandardError.ReadToEnd();
                throw new Exception(string.Format("Error during Conversion of File {0}\\n\\r{1}", fileName, errMg));
            }
        }

        /// <summary>
        /// Returns the xz-compressed form of eniFile, or an empty array if any step throws.
        /// </summary>
        internal static byte[] CompressEniFile(byte[] eniFile)
        {
            byte[] compressedFile = new byte[0];

            VPLoggingFunctions.Debug(null, "Eni File wird komprimiert ....");
            try
            {
                //Eni File in Temp Verzeichnis speichern!
                var tempEniFile = Path.Combine(VPFileManager.Instance.BasePathToTempDir, "eniTemp.eni");
                File.WriteAllBytes(tempEniFile, eniFile);

                VPLoggingFunctions.Debug(null, string.Format("Eni File wurde nach {0} kopiert.", tempEniFile));

                // Removes an .xz file left by an earlier call so that a failed compression cannot
                // return stale data. In that case ReadAllBytes throws and the empty array is
                // returned.
                File.Delete(tempEniFile + CompressedExtension);
                Compress(tempEniFile);

                compressedFile = File.ReadAllBytes(tempEniFile + CompressedExtension);

                // The temporary files are removed only on success; after an exception they stay in
                // the temp directory.
                File.Delete(tempEniFile);
                File.Delete(tempEniFile + CompressedExtension);
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error("VPXzConnectorExe", string.Format("Fehler beim komprimieren eines Eni-Files: {0}", ex.Message));
                var message = string.Format("\\n\\r{0} - {1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Platform);

                VPLoggingFunctions.Error("VPXzConnectorExe", message);
            }

            VPLoggingFunctions.Debug(null, "Eni File wird erfolgreich komprimiert ....");

            return compressedFile;
        }

        /// <summary>
        /// Returns the decompressed form of eniFile, or an empty array if writing, decompressing or
        /// reading throws. This includes the exception DeCompress raises for a failed xz run.
        /// </summary>
        internal static byte[] DeCompressEniFile(byte[] eniFile)
        {
            byte[] deCompressedFile = new byte[0];

            try
            {
                //Eni File in Temp Verzeichnis speichern!
                var tempEniFile = Path.Combine(VPFileManager.Instance.BasePathToTempDir, "eniTemp.xz");
                File.WriteAllBytes(tempEniFile, eniFile);

                DeCompress(tempEniFile);

                // The result is read from "eniTemp", which is the input file name without its
                // ".xz" ending.
                deCompressedFile = File.ReadAllBytes(Path.Combine(VPFileManager.Instance.BasePathToTempDir, "eniTemp"));

                File.Delete(tempEniFile);
                File.Delete(Path.Combine(VPFileManager.Instance.BasePathToTempDir, "eniTemp"));
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error("VPXzConnectorExe", string.Format("Fehler beim komprimieren eines Eni-Files: {0}", ex.Message));
                string message = string.Format("\\n\\r{0} - {1}", Environment.OSVersion.Version.Major, Environment.OSVersion.Platform);
                VPLoggingFunctions.Error("VPXzConnectorExe", message);
            }

            return deCompressedFile;
        }
    }
}
