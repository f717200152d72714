/*
 * Lets the user take a photo, draw arrows on it by dragging a finger, step back through earlier
 * states, and save the image stamped with the current time to a file, with a record added to
 * Common.crackImageModels. A capture stores its stream in selectedFileStream and invalidates the
 * canvas. The next paint decodes that stream into saveBitmap, the one bitmap all drawing goes
 * into, and records the first undo snapshot. Each finished touch draws a line with an arrow head
 * from its press point to its release point onto saveBitmap, then pushes a copy onto lstSKBitmap,
 * which the clear button pops. Saving stamps the time, encodes saveBitmap, writes it under the
 * name passed to the constructor and then closes the page.
 */
using FENRATRA.Helpers;
using FENRATRA.Models;
using FENRATRA.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TouchTracking;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = System.Drawing.Color;
using Font = Xamarin.Forms.Font;
using Point = Xamarin.Forms.Point;

namespace FENRATRA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CrackHighlighterPage : ContentPage
	{
		Stream selectedFileStream;
		SKPoint startPoint = new SKPoint();
		SKPoint endPoint = new SKPoint();
		/// <summary>
		/// Static, so all instances of this page share these values; each constructor call
		/// overwrites them, and the save handler copies them into the model.
		/// </summary>
		private static string BuildingId = string.Empty;
		private static int Id = 0;
		private static int AutoId = 0;
		int DbBuildingId;
		/// <summary>
		/// Keyed by touch id, so each finger's press is matched with its own release; the arrow
		/// itself is drawn from startPoint and endPoint, not from these paths.
		/// </summary>
		Dictionary<long, SKPath> inProgressPaths = new Dictionary<long, SKPath>();
		List<SKPath> completedPaths = new List<SKPath>();
		/// <summary>
		/// The working image in bitmap pixels; null until a photo is decoded, and touches are
		/// ignored while it is null.
		/// </summary>
		SKBitmap saveBitmap;
		string ImageName = string.Empty;
		bool busy;
		/// <summary>
		/// Set from the first paint's canvas size, while both are still zero.
		/// </summary>
		float right = 0;
		float bottom = 0;
		/// <summary>
		/// Square caps and miter joins keep the triangle's corners sharp; the 25 width is in bitmap
		/// pixels because it is drawn onto saveBitmap.
		/// </summary>
		SKPaint arrowHeadPaint = new SKPaint
		{
			Style = SKPaintStyle.Stroke,
			Color = SKColors.Blue,
			StrokeWidth = 25,
			StrokeCap = SKStrokeCap.Square,
			StrokeJoin = SKStrokeJoin.Miter
		};
		SKPaint linePaint = new SKPaint
		{
			Style = SKPaintStyle.Stroke,
			Color = SKColors.Blue,
			StrokeWidth = 25,
			StrokeCap = SKStrokeCap.Round,
			StrokeJoin = SKStrokeJoin.Round
		};

		List<Stream> lstBitmap = new List<Stream>();
		/// <summary>
		/// Undo stack of full bitmap copies: entry 0 is the unmarked photo, and each later entry is
		/// the state after one more arrow.
		/// </summary>
		List<SKBitmap> lstSKBitmap = new List<SKBitmap>();
		/// <summary>
		/// The caption controls start disabled and are enabled by the paint handler once a photo is
		/// decoded. The first GetPermission call sets busy before it awaits, so the Camera call
		/// right after it finds busy set and returns at once.
		/// </summary>
		public CrackHighlighterPage(int id, string buildingId, string imageName, int autoId, int dbbuildingId)
		{
			try
			{
				InitializeComponent();
				Id = id;
				BuildingId = buildingId;
				ImageName = imageName;
				AutoId = autoId;
				DbBuildingId = dbbuildingId;
				lblCaption.IsEnabled = false;
				txtCpation.IsEnabled = false;
				GetPermission("Storage");
				GetPermission("Camera");
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/CrackHighlighterPage()]");
			}
		}
		protected override void OnAppearing()
		{
			try
			{
				// Portrait is locked so the square canvas, which is sized from the screen width,
				// keeps matching the display. The lock and the handler are released in OnDisappearing.
				Plugin.DeviceOrientation.CrossDeviceOrientation.Current.LockOrientation(Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Portrait);
				var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
				var width = mainDisplayInfo.Width;
				var density = mainDisplayInfo.Density;
				// Pixels over density gives device-independent units, e.g. a width of 1080 px at
				// density 3 gives a 360-unit square.
				SetCanvasHeight(width, density);
				// Subscribed on each appearance and removed in OnDisappearing, so the handler is
				// never attached twice.
				DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
			}
			catch (Exception)
			{
			}
		}

		protected override void OnDisappearing()
		{
			try
			{
				Plugin.DeviceOrientation.CrossDeviceOrientation.Current.UnlockOrientation();
				DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
			}
			catch (Exception)
			{
			}

		}
		private void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
		{
			try
			{
				var displayInfo = e.DisplayInfo;
				var width = displayInfo.Width;
				var density = displayInfo.Density;
				SetCanvasHeight(width, density);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Gives the canvas and its grid the same side for width and height, so the canvas is
		/// square and as wide as the screen.
		/// </summary>
		private void SetCanvasHeight(double width, double density)
		{
			try
			{
				canvasView.HeightRequest = (width / density); //setting height and width for canvas to equals      
				gridCanvas.HeightRequest = (width / density);

				canvasView.WidthRequest = width / density;
				gridCanvas.WidthRequest = width / density;
			}
			catch (Exception)
			{

			}
		}
		void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			try
			{
				var info = args.Info;
				var surface = args.Surface;
				var canvas = surface.Canvas;
				var dest = new SKRect(0, 0, info.Width, info.Height);
				if (right == 0 && bottom == 0)
				{
					right = info.Width;
					bottom = info.Height;
				}
				// The first paint after a capture decodes the stream, disposes it, pushes the
				// first undo snapshot and then enables the caption on the main thread.
				if (saveBitmap == null)
				{
					if (selectedFileStream != null)
					{
						saveBitmap = BitmapExtensions.LoadBitmapResource(selectedFileStream);
						selectedFileStream.Dispose();
						SaveBitmapToArray();
						Device.BeginInvokeOnMainThread(() =>
						{
							lblCaption.IsEnabled = true;
							txtCpation.IsEnabled = true;
						});
					}
				}
				else if (saveBitmap.Width < info.Width || saveBitmap.Height < info.Height)
				{
					// This replaces a bitmap that is smaller than the canvas with a freshly
					// created SKBitmap of the canvas's size, drawing the old image into it.
					SKBitmap canvasSizedBitmap = new SKBitmap(info.Width, info.Height);

					// dest spans the whole canvas, so the old image is stretched per axis, e.g. an
					// 800x600 bitmap on a 1080x1080 canvas becomes a 1080x1080 bitmap.
					using (SKCanvas bitmapCanvas = new SKCanvas(canvasSizedBitmap))
					{
						bitmapCanvas.Clear();
						bitmapCanvas.DrawBitmap(saveBitmap, dest);
					}
					saveBitmap = canvasSizedBitmap;
				}
				canvas.Clear();
				if (saveBitmap != null)
				{
					// The bitmap is stretched to fill the canvas. ConvertToPixel scales each axis
					// by the same ratios, so a touch lands on the matching bitmap pixel.
					canvas.DrawBitmap(saveBitmap, dest);
				}
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/OnCanvasViewPaintSurface()]");
			}
		}
		/// <summary>
		/// Pressed records startPoint only for a touch id not already tracked; Released sets
		/// endPoint, draws the arrow and pushes a snapshot. With two fingers down, startPoint holds
		/// whichever press came last.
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
						if (!inProgressPaths.ContainsKey(args.Id))
						{
							SKPath path = new SKPath();
							path.MoveTo(ConvertToPixel(args.Location));
							inProgressPaths.Add(args.Id, path);
							startPoint = ConvertToPixel(args.Location);
						}
						break;
					case TouchActionType.Released:
						if (inProgressPaths.ContainsKey(args.Id))
						{
							completedPaths.Add(inProgressPaths[args.Id]);
							inProgressPaths.Remove(args.Id);
							endPoint = ConvertToPixel(args.Location);
							UpdateBitmap();
							SaveBitmapToArray();
						}
						break;
					case TouchActionType.Cancelled:
						// A cancelled touch draws no arrow; the canvas is only repainted.
						if (inProgressPaths.ContainsKey(args.Id))
						{
							inProgressPaths.Remove(args.Id);
							canvasView.InvalidateSurface();
						}
						break;
				}
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/OnTouchEffectAction()]");
			}
		}
		/// <summary>
		/// Maps view units to bitmap pixels on each axis, e.g. a 360-unit-wide canvas over a
		/// 1080-pixel bitmap turns x = 120 into 360. It needs saveBitmap, which OnTouchEffectAction
		/// checks first.
		/// </summary>
		SKPoint ConvertToPixel(Point pt)
		{
			return new SKPoint
						((float)(saveBitmap.Width * pt.X / canvasView.Width),
								(float)(saveBitmap.Height * pt.Y / canvasView.Height));
		}

		private SKPoint ConvertToSKPoint(Point pt)
		{
			return new SKPoint((float)pt.X, (float)pt.Y);
		}
		/// <summary>
		/// Divides each part by the vector's length; a zero vector divides by zero and gives NaN
		/// parts.
		/// </summary>
		protected PointF Normalize(PointF pt)
		{
			float magnitude = (float)Math.Sqrt((pt.X * pt.X) + (pt.Y * pt.Y));
			return new PointF(pt.X / magnitude, pt.Y / magnitude);
		}
		/// <summary>
		/// For example, 45 degrees gives π/4, about 0.785.
		/// </summary>
		public double ConvertToRadians(double angle)
		{
			return (Math.PI / 180) * angle;
		}

		/// <summary>
		/// Draws onto saveBitmap in pixel coordinates, so the marks become part of the saved image,
		/// then asks the canvas to repaint.
		/// </summary>
		void UpdateBitmap()
		{
			try
			{
				if (saveBitmap != null)
				{
					using (SKCanvas canvas = new SKCanvas(saveBitmap))
					{
						canvas.DrawLine(startPoint, endPoint, linePaint);

						// Length of each arrow-head side, in bitmap pixels.
						int arrowLength = 15;

						// Rotate clockwise
						float x1 = startPoint.X;
						float y1 = startPoint.Y;

						float x2 = endPoint.X;
						float y2 = endPoint.Y;

						float deltaX = x1 - x2;
						float deltaY = y1 - y2;

						// Angle of the vector pointing from the release point back to the press
						// point. The arrow head is therefore built at startPoint, the point where
						// the stroke began.
						double alpha = Math.Atan2(deltaY, deltaX);
						double clockwiseArrowDegree = ConvertToRadians(45);
						// Worked example: start (100,100) and end (200,100) give alpha = π; the
						// two sides end near (110.6,110.6) and (110.6,89.4), so the tip sits at
						// the start and the head opens toward the end.
						double cx1 = x1 - arrowLength * Math.Cos(alpha + clockwiseArrowDegree);
						double cy1 = y1 - arrowLength * Math.Sin(alpha + clockwiseArrowDegree);

						// Rotate counterclockwise
						double counterclockwiseArrowDegree = ConvertToRadians(-45);
						double cx2 = x1 - arrowLength * Math.Cos(alpha + counterclockwiseArrowDegree);
						double cy2 = y1 - arrowLength * Math.Sin(alpha + counterclockwiseArrowDegree);

						// The two side corners are truncated to whole pixels, e.g. 110.6 becomes
						// 110, while the tip keeps startPoint's exact value.
						double[] arrowDataYPoints = new double[] { startPoint.Y, (int)cy1, (int)cy2 };

						double[] arrowDataXPoints = new double[] { startPoint.X, (int)cx1, (int)cx2 };

						var path = new SKPath
						{
							FillType = SKPathFillType.EvenOdd
						};

						// The outline returns to the tip so the stroked triangle is closed; the
						// paint strokes, so the fill type plays no part in what is drawn.
						path.MoveTo((float)arrowDataXPoints[0], (float)arrowDataYPoints[0]);
						path.LineTo((float)arrowDataXPoints[1], (float)arrowDataYPoints[1]);
						path.LineTo((float)arrowDataXPoints[2], (float)arrowDataYPoints[2]);
						path.LineTo((float)arrowDataXPoints[0], (float)arrowDataYPoints[0]);

						canvas.DrawPath(path, arrowHeadPaint);
						path.Close();
					}
					canvasView.InvalidateSurface();
				}
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/UpdateBitmap()]");
			}
		}
		/// <summary>
		/// Draws the local time in size-70 text, with the baseline 800 px left of the right edge
		/// and 50 px above the bottom. It is called by the save handler and Button_Clicked, and
		/// each call draws again onto the same bitmap without pushing an undo snapshot.
		/// </summary>
		void UpdateDateTimeToBitmap()
		{
			try
			{
				if (saveBitmap != null)
				{
					using (SKCanvas canvas = new SKCanvas(saveBitmap))
					{
						SKPaint wmPaint = new SKPaint()
						{
							Color = SKColors.Chocolate
						};
						string watermarkText = DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt");
						float textWidth = wmPaint.MeasureText(watermarkText);
						wmPaint.TextSize = 70.0f;
						canvas.DrawText(watermarkText, saveBitmap.Width - 800, saveBitmap.Height - 50, wmPaint);
					}
					canvasView.InvalidateSurface();
				}
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/UpdateDateTimeToBitmap]");
			}
		}

		/// <summary>
		/// A copy is pushed so that later drawing on saveBitmap leaves the snapshot as it was.
		/// </summary>
		void SaveBitmapToArray()
		{
			try
			{
				lstSKBitmap.Add(saveBitmap.Copy());
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/SaveBitmapToArray()]");
			}
		}

		/// <summary>
		/// Removes one trailing '#', e.g. "ab#" becomes "ab"; setting Text raises this event again
		/// with the shortened text.
		/// </summary>
		private async void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				Entry entry = (Entry)sender;
				if (entry.Text.EndsWith("#"))
				{
					entry.Text = entry.Text.Substring(0, entry.Text.Length - 1);
					await DisplayAlert("Error", "Character # is prevented from entering in this input!", "OK");
				}
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/Entry_TextChanged]");
			}
		}

		/// <summary>
		/// Undo: with snapshots [photo, arrow1, arrow2] it drops arrow2 and restores a copy of
		/// arrow1. With only the photo left it restores the photo, and with no snapshots the index
		/// throws and is logged. Restoring a copy keeps the stored snapshot free of later drawing.
		/// </summary>
		void OnClearButtonClicked(object sender, EventArgs args)
		{
			try
			{
				completedPaths.Clear();
				inProgressPaths.Clear();
				startPoint = new SKPoint();
				endPoint = new SKPoint();
				if (lstSKBitmap.Count > 1)
				{
					lstSKBitmap.Remove(lstSKBitmap.Last());
					saveBitmap = lstSKBitmap.Last().Copy();

				}
				else
				{
					saveBitmap = lstSKBitmap[0].Copy();
				}
				// Only repaints: the points were just reset, and drawing with them would mark the
				// origin.
				canvasView.InvalidateSurface();
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/OnClearButtonClicked()]");
			}
		}

		/// <summary>
		/// saved is set only after the file is written and the record added, and the finally block
		/// closes the page only when it is true.
		/// </summary>
		private async void OnSaveButtonClicked(object sender, EventArgs e)
		{
			bool saved = false;
			try
			{
				await GetPermission("Storage");
				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

				if (status != PermissionStatus.Granted)
				{
					await DisplayAlert("Error", "Can not save images without storage permission access.", "OK");
					// The page stays open, so the drawing is kept.
					return;
				}
				actInd.IsVisible = true;
				actInd.IsRunning = true;
				actInd.IsEnabled = true;
				btnFabSave.IsEnabled = false;
				CrackImageModel crackImageModel = new CrackImageModel();
				crackImageModel.BuildingId = BuildingId;
				crackImageModel.DBbuildingid = DbBuildingId;
				crackImageModel.Id = Id;
				crackImageModel.AutoId = AutoId;
				crackImageModel.Caption = txtCpation.Text;
				crackImageModel.IsSync = false;
				// The time is drawn before encoding so it appears in the written file; it also
				// stays on the bitmap after saving.
				UpdateDateTimeToBitmap();
				using SKImage image = SKImage.FromBitmap(saveBitmap);
				using SKData encoded = image.Encode();
				using Stream storageimg = encoded.AsStream();
				var ImageFolder = "/storage/emulated/0/FENRATRA/FaultImages";
				String filename = "";
				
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
				// The name comes from the constructor, so each save for the same name writes to
				// the same path.
				filename = ImageFolder + "/" + ImageName;
				crackImageModel.FileName = filename;
				crackImageModel.ShortFileName = ImageName;
				// Create replaces a file of the same name whole.
				using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
				{
					storageimg.Position = 0;
					storageimg.CopyTo(fileStream);
				}
				// The record is queued for later sync only once its file is written.
				Common.crackImageModels.Add(crackImageModel);

				// Forces a full collection after the encoded image and its streams have been
				// created.
				ClearGC();

				await DisplayAlert("Success", "Hurray, image saved successfully.", "OK");
				saved = true;
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/OnSaveButtonClicked()]");
				await DisplayAlert("Error", "Oop's something went wrong while saving image, please try again!", "OK");
			}
			finally
			{
				actInd.IsVisible = false;
				actInd.IsRunning = false;
				actInd.IsEnabled = false;
				btnFabSave.IsEnabled = true;
				// The page closes once the image is saved; on a failure it stays open with the
				// drawing.
				if (saved)
				{
					await Navigation.PopAsync();
				}
			}
		}
		/// <summary>
		/// Clears the page's state and captures a new photo; the paint handler then decodes it.
		/// Both camera and storage permission must be granted, and both are requested together if
		/// either is missing.
		/// </summary>
		private async void CameraButton_Clicked(object sender, EventArgs e)
		{
			try
			{
				await CrossMedia.Current.Initialize();
				GetPermission("Camera");
				if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
				{
					await DisplayAlert("Error", "Can not open camera without Camera permission access.", "OK");
					return;
				}
				var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
				var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
				if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
				{
					// Requesting both at once replaces both statuses with the results the user
					// just gave.
					var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
					cameraStatus = results[Permission.Camera];
					storageStatus = results[Permission.Storage];
				}

				if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
				{
					actInd.IsVisible = true;
					actInd.IsRunning = true;
					// The old photo, bitmap, paths and undo snapshots are cleared before capture, so
					// the next paint decodes the new stream. A cancelled capture leaves the canvas
					// empty.
					selectedFileStream = null;
					saveBitmap = null;
					completedPaths.Clear();
					inProgressPaths.Clear();
					lstSKBitmap.Clear();
					StoreCameraMediaOptions mediaOptions = new StoreCameraMediaOptions
					{
						SaveToAlbum = false,
						Name = "test.jpg",
						CompressionQuality = 80,
						PhotoSize = PhotoSize.Medium
					};
					// Returns null when the user cancels; the state cleared above stays cleared.
					MediaFile file = await CrossMedia.Current.TakePhotoAsync(mediaOptions);
					if (file == null)
					{
						actInd.IsVisible = false;
						actInd.IsRunning = false;
						return;
					}
					// The invalidate starts the paint that decodes this stream into saveBitmap.
					selectedFileStream = file.GetStream();
					canvasView.InvalidateSurface();

					// Deleting unncessary file generated by camera image capture
					// it's recommended to delete file after using it, this could be issue if camera is opening in same page
					var tempFilePath = file.Path;
					file.Dispose();
					if (System.IO.File.Exists(tempFilePath))
						System.IO.File.Delete(tempFilePath);
				}
				else
				{
					await DisplayAlert("Permissions Denied", "Unable to take photos.", "OK");
				}
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/CameraButton_Clicked]");
			}
			// Runs on every path past the early returns, including after a logged exception, so
			// the indicator is always hidden.
			actInd.IsVisible = false;
			actInd.IsRunning = false;
		}
		/// <summary>
		/// busy makes overlapping calls return at once without checking anything. A missing
		/// permission is handed to Utils.CheckPermissions, except Contacts, which is only checked.
		/// Unknown names return. The status is not returned to the caller.
		/// </summary>
		private async Task GetPermission(string permissionName)
		{
			if (busy)
				return;

			busy = true;
			var status = PermissionStatus.Unknown;

			switch (permissionName)
			{
				case nameof(Permission.Storage):
					status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
					break;
				case nameof(Permission.Contacts):
					status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Contacts);
					break;
				case nameof(Permission.Location):
					status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
					break;
				case nameof(Permission.Camera):
					status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
					break;
				default:
					busy = false;
					return;
			}

			if (status != PermissionStatus.Granted)
			{
				switch (permissionName)
				{
					case nameof(Permission.Storage):
						status = await Utils.CheckPermissions(Permission.Storage);
						break;
					case nameof(Permission.Location):
						status = await Utils.CheckPermissions(Permission.Location);
						break;
					case nameof(Permission.Camera):
						status = await Utils.CheckPermissions(Permission.Camera);
						break;
					default:
						busy = false;
						return;
				}
			}
			busy = false;
		}

		/// <summary>
		/// Stamps the time onto the image without saving it.
		/// </summary>
		void Button_Clicked(object sender, EventArgs e)
		{
			UpdateDateTimeToBitmap();
		}
		/// <summary>
		/// Blocks until a full collection and all pending finalizers have run.
		/// </summary>
		protected void ClearGC() //To Clear Memory Allocation And Garbage Collection
		{
			try
			{
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
			catch (Exception ex)
			{
				ExceptionService.ToLogUnhandledException(ex, "[CrackHighlighterPage/ClearGC()]");
			}
		}
	}
}
