/*
 * Shows a modal page where the user draws a signature, saves it as a PNG in a fixed folder on
 * device storage, and records the saved path in one of two shared fields in Services.Common. The
 * constructor attaches tap handlers to the submit and back controls and starts a storage
 * permission check without awaiting it. On submit, the handler checks storage status again and
 * stops with an alert unless it is granted. Otherwise it creates the folders, chooses the shared
 * field from the image name, writes the image and closes the modal.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using SignaturePad.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace FENRATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ContentPage
    {
        /// <summary>
        /// True while GetPermission is running; any call made in that window returns at once
        /// without checking or requesting anything.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Appended to the signature folder to build the file path; whether it contains "Survey"
        /// decides which shared path field is set.
        /// </summary>
        private string ImageName = string.Empty;
        public SignaturePage(string imageName)
        {
            try
            {
                InitializeComponent();
                ImageName = imageName;

                TapGestureRecognizer submitTap = new TapGestureRecognizer();
                submitTap.Tapped += OnSubmitSignatureClicked;
                SubmitButton.GestureRecognizers.Add(submitTap);

                TapGestureRecognizer backTap = new TapGestureRecognizer();
                backTap.Tapped += OnBackButtonClicked;
                BackButton.GestureRecognizers.Add(backTap);

                // Not awaited, so the constructor returns while the check is still running, and an
                // exception from it is captured in the returned task instead of reaching the catch
                // below.
                GetPermission("Storage");
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[SignaturePage/SignaturePage()]");
            }
        }

        void OnBackButtonClicked(object sender, EventArgs args)
        {
            Navigation.PopModalAsync();
        }

        async void OnSubmitSignatureClicked(object sender, EventArgs args)
        {
            try
            {
                // Waits for any request GetPermission starts before the status is checked.
                await GetPermission("Storage");

                // GetPermission returns no status, so the status is read again here and this value
                // alone decides whether saving goes on.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    await DisplayAlert("Error", "Can not save signature images without storage permission access.", "OK");
                    return;
                }

                string ImageFolder = "/storage/emulated/0/FENRATRA/Signs/";
                using var signImage = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png);

                if (!Directory.Exists("/storage/emulated/0/FENRATRA"))
                {
                    Directory.CreateDirectory("/storage/emulated/0/FENRATRA");
                }

                if (!Directory.Exists(ImageFolder))
                {
                    Directory.CreateDirectory(ImageFolder);
                }

                if (!Directory.Exists(ImageFolder))
                {
                    Directory.CreateDirectory(ImageFolder);
                }

                // Example: "Survey1.png" gives "/storage/emulated/0/FENRATRA/Signs/Survey1.png",
                // which goes to Signature_Path1; a name without "Survey" goes to Signature_Path2.
                // Contains is case-sensitive, so "survey1.png" also goes to Signature_Path2.
                string filename = ImageFolder + ImageName;

                if (ImageName.Contains("Survey"))
                {
                    Services.Common.Signature_Path1 = filename;
                }
                else
                {
                    Services.Common.Signature_Path2 = filename;
                }

                // FileMode.Create replaces any existing file with the same name, so signing again
                // with the same name overwrites the earlier image.
                using (var fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    // Rewinds so the copy starts at the first byte, whatever position the stream
                    // is at when it is returned.
                    signImage.Position = 0;
                    signImage.CopyTo(fileStream);
                }

                // Reached only after the write succeeds; if any step throws, the catch shows an
                // alert and the page stays open.
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[SignaturePage/OnSubmitSignatureClicked()]");
                await DisplayAlert("Error", "Oop's something wrong, please try again!", "OK");
            }
        }

        /// <summary>
        /// Checks the named permission and, if it is not granted, passes it to
        /// Helpers.Utils.CheckPermissions for "Storage", "Location" or "Camera"; "Contacts" is only
        /// checked, and any other name leaves the status Unknown. The resulting status is not
        /// returned.
        /// </summary>
        private async Task GetPermission(string permissionName)
        {
            if (busy)
            {
                return;
            }

            busy = true;
            var status = PermissionStatus.Unknown;

            switch (permissionName)
            {
                case "Storage":
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    break;
                case "Contacts":
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Contacts);
                    break;
                case "Location":
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                    break;
                case "Camera":
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    break;
            }

            if (status != PermissionStatus.Granted)
            {
                switch (permissionName)
                {
                    case "Storage":
                        status = await Helpers.Utils.CheckPermissions(Permission.Storage);
                        break;
                    case "Location":
                        status = await Helpers.Utils.CheckPermissions(Permission.Location);
                        break;
                    case "Camera":
                        status = await Helpers.Utils.CheckPermissions(Permission.Camera);
                        break;
                }
            }

            busy = false;
        }
    }
}
