/*
 * Saves a byte array as a named file in an app subfolder of the public Downloads directory, then
 * asks Android to open it with an app that handles its MIME type. The class is registered with the
 * Xamarin.Forms dependency service, so shared code reaches OpenFile through it, and failures are
 * shown as long toasts instead of being thrown.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Support.V4.Content;
using Android.Webkit;
using Android.Widget;
using AlleTia.Tasks.Droid;
using Java.IO;
using File = System.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(FileRoutines))]

namespace AlleTia.Tasks.Droid
{
    public class FileRoutines : IFileRoutines
    {
        public void OpenFile(string fileName, byte[] bytes)
        {
            // The extension is computed before the try block so the ActivityNotFoundException
            // toast can name it; a null fileName makes ToLower throw here, outside the handlers.
            string extension = Path.GetExtension(fileName).ToLower();
            try
            {
                string stordir = Android.OS.Environment
                    .GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString();
                stordir = Path.Combine(stordir, "AlleTia");
                if (!Directory.Exists(stordir))
                    Directory.CreateDirectory(stordir);
                string filePath = Path.Combine(stordir, fileName);
                // WriteAllBytes overwrites an existing file of the same name, so reopening one
                // name replaces its earlier content.
                File.WriteAllBytes(filePath, bytes);
                Java.IO.File file = new Java.IO.File(filePath);
                file.SetReadable(true);
                file.SetWritable(true);
                Android.Net.Uri uri = Android.Net.Uri.FromFile(file);
                string ext = MimeTypeMap.GetFileExtensionFromUrl(uri.ToString()).ToLower();
                // For an extension Android does not know, the lookup returns null and the intent
                // carries no type.
                string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(ext);
                Intent docIntent = new Intent(Intent.ActionView);
                docIntent.SetDataAndType(uri, mimeType);
                docIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                Xamarin.Forms.Forms.Context.StartActivity(docIntent);
            }
            catch (System.UnauthorizedAccessException error)
            {
                // The specific handlers sit before the general Exception handler, which catches
                // every other failure.
                Toast.MakeText(Xamarin.Forms.Forms.Context, "Отсутствует разрешение на запись в память." + System.Environment.NewLine + error.Message, ToastLength.Long).Show();
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(Xamarin.Forms.Forms.Context, "Не найдено приложение для просмотра файлов \"" + extension + "\"", ToastLength.Long).Show();
            }
            catch(Exception ex)
            {
                Toast.MakeText(Xamarin.Forms.Forms.Context, "Ошибка открытия файла." + System.Environment.NewLine + ex.Message, ToastLength.Long).Show();
            }
        }

    }
}
