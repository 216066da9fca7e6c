/*
 * Reads, writes and opens files on Android for the shared code. SaveFile does the writing for the
 * other methods: HasPermissionToSaveFile writes and deletes a probe file under the app's external
 * files directory from GetRootDirectory, and HideFolderFromGallery writes an empty marker file
 * through it. OpenPdfFile hands a PDF to another app with a view intent, switching to a content
 * URI on newer Android.
 */
using System;
using System.IO;
using System.Text;
using Android.Content;
using Android.Net;
using Android.OS;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using AndroidFileProvider = AndroidX.Core.Content.FileProvider;
using File = Java.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.FileProvider))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    public class FileProvider : IFileProvider
    {
        public byte[] ReadFileBytes(string aFilePath)
        {
            return System.IO.File.Exists(aFilePath)
                ? System.IO.File.ReadAllBytes(aFilePath)
                : null;
        }

        public bool HasPermissionToSaveFile()
        {
            // Below API level 24 nothing is written and the answer is true; from 24 on, any
            // exception from the probe write or delete counts as no permission.
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                try
                {
                    // If GetRootDirectory returns null, Path.Combine throws, and the catch turns
                    // that into false.
                    var testFilePath = Path.Combine(GetRootDirectory(), "testFile");
                    SaveFile(Encoding.ASCII.GetBytes("Test"), testFilePath);
                    System.IO.File.Delete(testFilePath);
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }

        public string SaveFile(byte[] aFileBytes, string aFilePath)
        {
            // Missing parent directories are created first so that WriteAllBytes does not fail on
            // a new folder; a root path gives a null directory name and skips this step.
            var directoryName = Path.GetDirectoryName(aFilePath);
            if ((directoryName != null) && !Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);

            // An existing file is removed before writing, and the method hands back the same path
            // it was given.
            if (System.IO.File.Exists(aFilePath))
                System.IO.File.Delete(aFilePath);

            System.IO.File.WriteAllBytes(aFilePath, aFileBytes);
            return aFilePath;
        }

        public string GetRootDirectory()
        {
            // GetExternalFilesDir(null) gives the app-specific external folder and can be null
            // when that storage is not available; the null-conditional then returns null instead
            // of throwing.
            var rootDir = ContextProvider.CurrentContext.GetExternalFilesDir(null);
            return rootDir?.AbsolutePath;
        }

        public void HideFolderFromGallery(string aPath)
        {
            // The marker goes in the directory that contains aPath, so /x/photos/a.jpg leads to
            // /x/photos/.nomedia, and it is only written when it does not exist yet.
            var noMediaFilePath = Path.Combine(Path.GetDirectoryName(aPath), ".nomedia");
            if (!System.IO.File.Exists(noMediaFilePath))
                SaveFile(new byte[0], noMediaFilePath);
        }

        /// <summary>
        /// Every failure, including a bad path, is handed to the callback.
        /// </summary>
        public void OpenPdfFile(string aFileName, Action<Exception> anOnNoPdfAppException)
        {
            try
            {
                var path = Android.Net.Uri.Parse("file://" + aFileName);

                var intent = new Intent(Intent.ActionView);
                if ((int)Build.VERSION.SdkInt >= 24)
                {
                    var androidFile = new File(path.Path);
                    if (androidFile.Exists())
                    {
                        path = AndroidFileProvider.GetUriForFile(
                            ContextProvider.CurrentContext,
                            ContextProvider.CurrentContext.PackageName + ".fileprovider", androidFile);
                        intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
                        intent.SetAction(Intent.ActionView);
                    }
                }

                intent.SetDataAndType(path, "application/pdf");
                // NoHistory keeps the viewer out of the back stack; when no app can show PDFs,
                // StartActivity throws and the catch passes the exception on.
                intent.AddFlags(ActivityFlags.NoHistory);

                ContextProvider.CurrentContext.StartActivity(intent);
            }
            catch (Exception e)
            {
                anOnNoPdfAppException(e);
            }
        }
    }
}
