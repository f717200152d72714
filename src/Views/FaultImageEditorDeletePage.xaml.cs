/*
 * Loads a stored fault photo into a square SkiaSharp canvas, lets the user draw red arrows on it
 * by touch, and then either saves the edited image with a thumbnail and caption or deletes the
 * image. OnAppearing reads the file into a memory stream, and the first paint decodes it into
 * saveBitmap, the one bitmap that is both shown and edited. Each finished drag draws an arrow into
 * saveBitmap and pushes a copy onto an undo list, which the clear button steps back through.
 * Saving writes the full image and an 80-pixel-wide thumbnail, then updates the database row and
 * the shared Common list. Deleting removes both files, the list entry and the row, unless the
 * image is already synced.
 */
using FENRATRA.Helpers;
using FENRATRA.Models;
using FENRATRA.Services;
using FENRATRA.SqliteServices;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TouchTracking;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENRATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaultImageEditorDeletePage : ContentPage
    {
        private static string BuildingId = string.Empty;
        private static int Id = 0;
        private static int AutoId = 0;
        /// <summary>
        /// Paths keyed by touch id: one starts on press and moves to completedPaths on release. The
        /// arrow drawn on release comes from startPoint and endPoint, not from these paths.
        /// </summary>
        Dictionary<long, SKPath> inProgressPaths = new Dictionary<long, SKPath>();
        List<SKPath> completedPaths = new List<SKPath>();
        CrackImageModel imageModel;
        private string ImageName=string.Empty;
        /// <summary>
        /// Canvas size in pixels, recorded on the first paint while both are still zero.
        /// </summary>
        float right = 0, bottom = 0;
        /// <summary>
        /// Set once the bitmap is smaller than the canvas in either dimension; nothing resets it.
        /// </summary>
        bool isSmallImage = false;
        string ImageFolder = "/storage/emulated/0/FENRATRA/FaultImages";
        /// <summary>
        /// Outlines the arrow head triangle; square caps and miter joins keep its corners pointed.
        /// Its width drops from 25 to 15 for small images.
        /// </summary>
        readonly SKPaint arrowHeadPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Red,
            StrokeWidth = 25,
            StrokeCap = SKStrokeCap.Square,
            StrokeJoin = SKStrokeJoin.Miter
        };
        /// <summary>
        /// Draws the arrow shaft with round ends; like the head paint, its width drops to 15 for
        /// small images.
        /// </summary>
        readonly SKPaint linePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Red,
            StrokeWidth = 25,
            StrokeCap = SKStrokeCap.Round,
            StrokeJoin = SKStrokeJoin.Round
        };
        /// <summary>
        /// Holds the image bytes read in OnAppearing. It stays null if the file is missing, and
        /// then no bitmap is loaded and touches are ignored.
        /// </summary>
        private Stream selectedFileStream = null;
        /// <summary>
        /// The working bitmap: stretched onto the canvas when painted, drawn on in place by
        /// UpdateBitmap, replaced by the clear button and encoded on save.
        /// </summary>
        private SKBitmap saveBitmap = null;
        /// <summary>
        /// FaultImageEditorDeletePage
        /// Class used for deleting and editing the fualt reported images, it has option to highlight and caption and save the images
        /// </summary>
        /// <param name="crackImgModel"></param>
        public FaultImageEditorDeletePage(CrackImageModel crackImgModel)
        {
            InitializeComponent();
            imageModel = crackImgModel;
            // For a CaptionNumber of 3 the label reads "Caption_3:".
            lblCaption.Text = "Caption_"+imageModel.CaptionNumber.ToString()+":";
            txtCpation.Text = imageModel.Caption;
        }
       
        /// <summary>
        /// Both points are in bitmap pixels, set by the press and the release of a drag.
        /// </summary>
        SKPoint startPoint;
        SKPoint endPoint;
        int DbBuildingId;
        string filePath = null;
        protected override void OnAppearing()
        {
            try
            {
                // If FileName is already an absolute path, Path.Combine returns it unchanged, so
                // both a bare name and a full path resolve.
                filePath = Path.Combine(ImageFolder, imageModel.FileName);
                if (System.IO.File.Exists(filePath))
                {
                    // Reading all bytes into a MemoryStream leaves no file handle open, so save or
                    // delete can later overwrite or remove the same file.
                    byte[] imageBytes = System.IO.File.ReadAllBytes(filePath);
                    selectedFileStream = new MemoryStream(imageBytes);
                } 
                // Portrait lock keeps the screen width, which sets the square canvas size, from
                // swapping with the height.
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                var width = mainDisplayInfo.Width;
                var density = mainDisplayInfo.Density;
                SetCanvasHeight(width, density);
                // Recomputes the square size whenever the display metrics change, until the page
                // disappears.
                DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[FaultImageEditorDeletePage/OnAppearing()]");
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                CrossDeviceOrientation.Current.UnlockOrientation();
                // Pairs with the subscription in OnAppearing; without it the handler would keep
                // firing after the page is left.
                DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[FaultImageEditorDeletePage/OnDisappearing()]");
            }
        }
        private void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            try
            {
                var mainDisplayInfo = e.DisplayInfo;
                var width = mainDisplayInfo.Width;
                var density = mainDisplayInfo.Density;
                SetCanvasHeight(width, density);
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[FaultImageEditorDeletePage/OnMainDisplayInfoChanged()]");
            }
        }

        /// <summary>
        /// Makes the canvas and its grid square, with a side equal to the screen width in
        /// device-independent units; for example 1080 px at density 2.75 gives about 392.7.
        /// </summary>
        private void SetCanvasHeight(double width, double density)
        {
            try
            {
                canvasView.HeightRequest = width / density;
                gridCanvas.HeightRequest = width / density; 
                canvasView.WidthRequest = width / density;
                gridCanvas.WidthRequest = width / density;
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[FaultImageEditorDeletePage/SetCanvasHeight()]");
            }
        }

        /// <summary>
        /// Runs on every invalidate. The first paint with image data also decodes the bitmap,
        /// stores the undo base and enables the caption controls.
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                var info = args.Info;
                var surface = args.Surface;
                var canvas = surface.Canvas;             
                var bounds = new SKRect(0, 0, info.Width, info.Height);
                if (right == 0 && bottom == 0)
                {
                    right = info.Width;
                    bottom = info.Height;
                }
               
                if (saveBitmap == null)
                {
                    if (selectedFileStream != null)
                    {
                        // The bitmap is created only once; the copy pushed next becomes the undo
                        // base that the clear button falls back to.
                        saveBitmap = selectedFileStream.LoadBitmapResource();
                        SaveBitmapToArray();
                        // Caption controls are enabled only after an image has loaded, and the
                        // change runs on the main thread.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
                        {
                            lblCaption.IsEnabled = true;
                            txtCpation.IsEnabled = true;
                              
                        });
                        // Stroke widths are in bitmap pixels and the bitmap is stretched to the
                        // canvas. For example, a 640x480 bitmap on a 1080x1080 canvas counts as
                        // small and gets 15-pixel strokes.
                        if(saveBitmap.Width< info.Width || saveBitmap.Height < info.Height)
                        {
                            isSmallImage = true;
                            arrowHeadPaint.StrokeWidth = 15;
                            linePaint.StrokeWidth = 15;
                        }
                    }
                }
                else if (saveBitmap.Width < info.Width || saveBitmap.Height < info.Height)
                {
                    isSmallImage = true;
                    arrowHeadPaint.StrokeWidth = 15;
                    linePaint.StrokeWidth = 15;
                }
                canvas.Clear();
                //draws your bitmap on screen
                if (saveBitmap != null)
                {
                    // Stretches the bitmap to fill the whole canvas regardless of aspect ratio;
                    // ConvertToPixel assumes this same mapping.
                    canvas.DrawBitmap(saveBitmap, bounds);
                }
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[FaultImageEditorDeletePage/OnCanvasViewPaintSurface()]");
            }
        }

        /// <summary>
        /// Ignored until a bitmap exists, because ConvertToPixel needs its size. Moved events are
        /// not handled, so an arrow appears only on release.
        /// </summary>
        void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            try
            {
                if (saveBitmap == null)
                {
                    return;
                }
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // Only the first press for a touch id starts a path. Each new press
                        // overwrites startPoint, so with two fingers the arrow starts from the
                        // latest press.
                        if (!inProgressPaths.ContainsKey(args.Id))
                        {
                            SKPath path = new SKPath();
                            path.MoveTo(ConvertToPixel(args.Location));
                            inProgressPaths.Add(args.Id, path);
                            startPoint = ConvertToPixel(args.Location); // set start drag point

                        }
                        break;

                    case TouchActionType.Released:
                        // Release draws the arrow from startPoint to this location into
                        // saveBitmap, then pushes a snapshot for undo.
                        if (inProgressPaths.ContainsKey(args.Id))
                        {
                            completedPaths.Add(inProgressPaths[args.Id]);
                            inProgressPaths.Remove(args.Id);
                            endPoint = ConvertToPixel(args.Location); // set last drag point

                            UpdateBitmap(); // on Released we do the final highlight procedure and save a highlighed bitmap
                            SaveBitmapToArray();
                        }
                        break;
                    // A cancelled touch records no end point, so it draws no arrow; the canvas is only
                    // repainted.
                    case TouchActionType.Cancelled:
                        if (inProgressPaths.ContainsKey(args.Id))
                        {
                            inProgressPaths.Remove(args.Id);
                            canvasView.InvalidateSurface();
                        }
                        break;


                }
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[FaultImageEditorDeletePage/OnTouchEffectAction()]");
            }         
        }

        /// <summary>
        /// Scales view coordinates to bitmap pixels. For example, with a 2000-pixel-wide bitmap on
        /// a 400-unit-wide canvas, a touch at x = 100 maps to x = 500.
        /// </summary>
        SKPoint ConvertToPixel(Xamarin.Forms.Point pt)
        {
            return new SKPoint((float)(saveBitmap.Width * pt.X / canvasView.Width),
                               (float)(saveBitmap.Height * pt.Y / canvasView.Height));
        }

        /// <summary>
        /// Casts view coordinates to floats without scaling.
        /// </summary>
        SKPoint ConvertToSKPoint(Xamarin.Forms.Point pt)
        {
            return new SKPoint((float)(pt.X),
                               (float)(pt.Y));
        }

        /// <summary>
        /// Returns the unit vector in the same direction; a zero-length input gives NaN components.
        /// </summary>
        protected PointF Normalize(PointF pt)
        {
            var distance = (float)Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y);
            return new PointF(pt.X / distance, pt.Y / distance);
        }
        /// <summary>
        /// For example, 45 degrees gives about 0.785 radians.
        /// </summary>
        public double ConvertToRadians(double angle)
        {
            return (Math.PI / 180) * angle;
        }
        /// <summary>
        /// Draws the shaft and then a triangular head whose tip sits at the press point, so the
        /// arrow points at where the drag began.
        /// </summary>
        private void UpdateBitmap()
        {
            try
            {
                if (saveBitmap != null)
                {
                    using (SKCanvas canvas = new SKCanvas(saveBitmap))
                    {
                        canvas.DrawLine(startPoint, endPoint, linePaint);
                        // Length of each head wing in bitmap pixels, separate from the stroke
                        // width.
                        int size = 15;
                        float x1 = startPoint.X;
                        float y1 = startPoint.Y;
                        float x2 = endPoint.X;
                        float y2 = endPoint.Y;

                        // The vector runs from end to start. Subtracting it, turned by plus and
                        // minus 45 degrees, from the start point places the wings back along the
                        // shaft. For example, start (100,100) and end (200,100) give an angle of
                        // pi, with wings near (110,110) and (110,89).
                        float dx = x1 - x2;
                        float dy = y1 - y2;
                        double angle = Math.Atan2(dy, dx);
                        double x3 = x1 - (size * Math.Cos(angle + ConvertToRadians(45)));
                        double y3 = y1 - (size * Math.Sin(angle + ConvertToRadians(45)));
                        double x5 = x1 - (size * Math.Cos(angle - ConvertToRadians(45)));
                        double y5 = y1 - (size * Math.Sin(angle - ConvertToRadians(45)));

                        // Wing coordinates are truncated toward zero by the int casts; the tip
                        // keeps its exact value.
                        double[] yCoord = { y1, (int)y3, (int)y5 };
                        double[] xCoord = { x1, (int)x3, (int)x5 };
                        // The head paint strokes, so the triangle is outlined rather than filled.
                        var path = new SKPath
                        {
                            FillType = SKPathFillType.EvenOdd
                        };
                        path.MoveTo((float)xCoord[0], (float)yCoord[0]);
                        path.LineTo((float)xCoord[1], (float)yCoord[1]);
                        path.LineTo((float)xCoord[2], (float)yCoord[2]);
                        // Returning to the tip completes the triangle outline before it is drawn.
                        path.LineTo((float)xCoord[0], (float)yCoord[0]);
                        canvas.DrawPath(path, arrowHeadPaint);
                        path.Close();
                    }
                    // Force the drawing Canvas to be redrawn on the screen
                    canvasView.InvalidateSurface();
                }
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[FaultImageEditorDeletePage/UpdateBitmap()]");
            }          
        }

        /// <summary>
        /// Copy gives a separate bitmap, so later strokes on saveBitmap leave the snapshot
        /// unchanged. The list grows by one full-size bitmap per arrow.
        /// </summary>
        private void SaveBitmapToArray()
        {
            try
            {
                lstSKBitmap.Add(saveBitmap.Copy());
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[CrackHighlighterPage/SaveBitmapToArray()]");
            }
        }

        private List<Stream> lstBitmap = new List<Stream>();
        /// <summary>
        /// Undo list: entry 0 is the image as loaded, and each later entry is the state after one
        /// arrow.
        /// </summary>
        private List<SKBitmap> lstSKBitmap = new List<SKBitmap>();


        /// <summary>
        /// OnSaveButtonClicked
        /// Button Clicked event that saves the images captions to the local database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            // Encodes the edited bitmap, derives a thumbnail from the encoded bytes, replaces both
            // files, then updates the database row and the shared list.
            try
            {
                btnSave.IsEnabled = false;
                actInd.IsVisible = true;
                actInd.IsRunning = true;
                actInd.IsEnabled = true;               
                // Both output paths are built from the short names inside the image folder.
                string filename = ImageFolder + "/" + imageModel.ShortFileName;
                string thumbnailFilename = ImageFolder + "/" + imageModel.ThumbnailShortFileName;
                using var image = SKImage.FromBitmap(saveBitmap);
                // SKImage.Encode with no arguments produces PNG data.
                using var encoded = image.Encode();
                // This stream is read twice: first by the codec for the thumbnail, then rewound to
                // write the full image.
                using var stream = encoded.AsStream();
                int desiredWidth = 80;
                using SKCodec codec = SKCodec.Create(stream);
                SKImageInfo info = codec.Info;
                // Asks the codec for the closest size it supports at the target scale; a
                // 2000-pixel-wide image gives a scale of 0.04.
                SKSizeI supportedScale = codec.GetScaledDimensions((float)desiredWidth / info.Width);
                SKImageInfo nearest = new SKImageInfo(supportedScale.Width, supportedScale.Height);
                using SKBitmap decoded = SKBitmap.Decode(codec, nearest);  // Decode with the nearest uncorrected to our needs.
                // Keeps the aspect ratio: a 2000x1500 image gives 0.75, so the thumbnail is 80x60.
                float realScale = (float)info.Height / info.Width;
                SKImageInfo desired = new SKImageInfo(desiredWidth, (int)(realScale * desiredWidth));
                using SKBitmap bmp = decoded.Resize(desired, SKFilterQuality.Medium);  // At this point padding may be applied to bmp
                using SKImage imageThumbnail = SKImage.FromBitmap(bmp);
                using var encodedThumbnail = imageThumbnail.Encode();
                using var streamThumbnail = encodedThumbnail.AsStream();
                // Existing files with these names are removed before the new ones are written.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                if (File.Exists(thumbnailFilename))
                {
                    File.Delete(thumbnailFilename);
                }

                using (FileStream thumbnailFileStream = new FileStream(thumbnailFilename, FileMode.Create, FileAccess.Write))
                {
                    // Rewound because encoding leaves the position at the end.
                    streamThumbnail.Position = 0;
                    streamThumbnail.CopyTo(thumbnailFileStream);
                }

                using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    // Rewound because the codec has already read from this stream.
                    stream.Position = 0;
                    stream.CopyTo(fileStream);
                }                  
               
                CrackImageDataAccessService crackImageDataAccessService = new CrackImageDataAccessService();
                // If no row matches, the files are still written but there is no database update,
                // no alert, and the page stays open.
                CrackImageDBModel imageDBModel = crackImageDataAccessService.GetCrackImageById(imageModel.AutoId, imageModel.Id);
                if (imageDBModel != null)
                {
                    // The new record stores the full path just written and the current caption
                    // text, and copies every other field from the page's model.
                    CrackImageModel model = new CrackImageModel()
                    {
                        AutoId = imageModel.AutoId,
                        BuildingId = imageModel.BuildingId,
                        Id = imageModel.Id,
                        Caption = txtCpation.Text,
                        DBbuildingid = imageModel.DBbuildingid,
                        FileName = filename,
                        ShortFileName = imageModel.ShortFileName,
                        ThumbnailShortFileName = imageModel.ThumbnailShortFileName,
                        ThumbnailFileName = imageModel.ThumbnailFileName,
                        IsSync = imageModel.IsSync,
                        ImageId = imageModel.ImageId                            
                    };
                    crackImageDataAccessService.SaveCrackImagesDBModel(model);
                    //Update the Image caption in common model
                    var listedImage = Common.crackImageModels.ToList().Where(x => x.AutoId == imageModel.AutoId && x.Id == imageModel.Id).FirstOrDefault();
                    if (listedImage != null)
                    {
                        Common.crackImageModels
                            .Where(x => x.AutoId == imageModel.AutoId && x.Id == imageModel.Id)
                            .Select(x => {
                                x.Caption = model.Caption;
                                return x;
                            }).ToList();
                    } 
                    // Runs before the alert, while the undo bitmaps are still referenced by the
                    // page.
                    ClearGC();
                    await DisplayAlert("Success", "Image details saved in local database", "OK");
                    // Returns to the previous page after the user dismisses the alert.
                    await Navigation.PopAsync();
                    btnSave.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[FaultImageEditorDeletePage/OnSaveButtonClicked()]");
            }
            finally
            {
                // Runs on success, failure and early exit alike, so the busy indicator never stays
                // on.
                actInd.IsVisible = false;
                actInd.IsRunning = false;
                actInd.IsEnabled = false;
                btnSave.IsEnabled = true;
            }
        }

        /// <summary>
        /// OnDeleteButtonClicked
        /// Button clicked event that Deletes two images fron the File System one is the Image and another isThumbnail image and Deletes the captions from the local
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Asks for confirmation, refuses synced images, then removes both files, the
                // shared list entry and the database row before leaving the page.
                btnDelete.IsEnabled = false;
                actInd.IsVisible = true;
                actInd.IsRunning = true;
                actInd.IsEnabled = true;
                bool result = await DisplayAlert("Delete", "Do you want to remove this image?", "YES", "CANCEL");
                if (result)
                {
                    CrackImageDataAccessService crackImageDataAccessService = new CrackImageDataAccessService();
                    var imageDBModel =crackImageDataAccessService.GetCrackImageById(imageModel.AutoId, imageModel.Id);
                    // An image already synced to the server is kept; the finally block re-enables
                    // the button after this return.
                    if (imageDBModel.IsSync)
                    {
                        await DisplayAlert("Cannot Delete","This image is already synced to server","OK");
                        return;
                    }
                    // If the shared list has no matching entry, the files and the row are left in
                    // place, but the page still closes.
                    var listedImage = Common.crackImageModels.ToList().Where(x => x.AutoId == imageModel.AutoId && x.Id == imageModel.Id).FirstOrDefault();
                    if (listedImage != null)
                    {
                        // File paths come from the shared list entry rather than from the page's
                        // own model.
                        if (System.IO.File.Exists(listedImage.FileName))
                        {
                            System.IO.File.Delete(listedImage.FileName);
                        }
                        if (System.IO.File.Exists(listedImage.ThumbnailFileName))
                        {
                            System.IO.File.Delete(listedImage.ThumbnailFileName);
                        }                       
                        // The resulting list holds every entry but the one being deleted.
                        Common.crackImageModels = Common.crackImageModels.ToList().Where(x => !(x.AutoId == imageModel.AutoId && x.Id == imageModel.Id)).ToList();
                        //Delete from Local database
                        crackImageDataAccessService.RemoveCrackImageByBuildIdAndId(imageModel.AutoId, imageModel.Id);
                    }
                    await Navigation.PopAsync();
                }
                btnDelete.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ExceptionService.ToLogUnhandledException(ex, "[FaultImageEditorDeletePage/OnDeleteButtonClicked()]");
            }
            finally
            {
                actInd.IsVisible = false;
                actInd.IsRunning = false;
                actInd.IsEnabled = false;
                btnDelete.IsEnabled = true;
            }         
        }

        /// <summary>
        /// Forces a full collection and then blocks until pending finalizers have run, so objects
        /// the page has dropped can release memory.
        /// </summary>
        protected void ClearGC()
        {
            try
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[FaultImageEditorDeletePage/ClearGC()]");
            }
        }
        /// <summary>
        /// Undoes one arrow. For example, with [original, a1, a2], the first press restores a1, the
        /// second restores the original, and later presses keep restoring the original.
        /// </summary>
        private void OnClearButtonClicked(object sender, EventArgs args)
        {
            try
            {
                completedPaths.Clear();
                inProgressPaths.Clear();
                startPoint = new SKPoint();
                endPoint = new SKPoint();
                // With an empty list, as when no image loaded, indexing entry 0 throws; the catch
                // block logs the exception.
                if (lstSKBitmap.Count > 1)
                {
                    lstSKBitmap.Remove(lstSKBitmap.Last());
                    // A copy is used so new strokes on saveBitmap never change the stored
                    // snapshot.
                    saveBitmap = lstSKBitmap.Last().Copy();
                }
                else
                {
                    saveBitmap = lstSKBitmap[0].Copy();
                }
                // Only repaints the restored bitmap: drawing with the stroke points just reset to
                // zero would mark the origin.
                canvasView.InvalidateSurface();
            }
            catch (Exception e)
            {
                ExceptionService.ToLogUnhandledException(e, "[FaultImageEditorDeletePage/OnClearButtonClicked()]");
            }
        }

    }
}
