/*
 * Screenshots part of a WPF window and either returns it as PNG bytes or uploads it with a comment
 * and opens the returned web address. A capture converts the element's corners to screen
 * coordinates, copies that screen area into a GDI+ bitmap and encodes it into memory. An upload
 * first looks for the enclosing docking panel and falls back to the window. Capturing runs on the
 * calling thread; only the upload and the browser launch run on a pool thread.
 */
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Threading.Tasks;

using CommonServiceLocator;

using System.Drawing;

internal static class WindowScreenshot
{
	public static Byte[] CaptureToPng(
		this
		FrameworkElement?		visual)
		{
			if(visual == null)
				throw new ArgumentNullException(nameof(visual));
			
			var rect = WindowScreenshot
								.CreateImageRect(visual);
			
			using(var bitmap = WindowScreenshot
					.CreateBitmap(
						rect))
				{
					Byte[] result = WindowScreenshot
										.WriteBitmapToMemory(bitmap);
					
					return result;
				}
		}
		
	public async static Task CaptureAndOpenAsync(
		this
		FrameworkElement?		visual,
		String					comment)
		{
			if(visual == null)
				throw new ArgumentNullException(nameof(visual));

			FrameworkElement? panel = 
						LayoutHelper
									.FindParentObject<LayoutPanel>(visual);

			// If the element has no docking panel parent, the whole window is captured; with
			// neither, nothing happens.
			if(panel == null)
				panel = System
							.Windows
								.Window
									.GetWindow(visual);
								
			if(panel != null)
				{
					var image 		= panel.CaptureToPng();
					
					await Task
							.Run(
								async ()=>
									{
										var url = await ServiceLocator
																.Current
																	.GetInstance<IAsyncTextService>()
																		.SendAsync(comment,image);
																		
										// The browser starts only for an absolute http or https
										// address; an empty reply or any other scheme is ignored.
										if(!String.IsNullOrWhiteSpace(url)
											&& Uri.TryCreate(url, UriKind.Absolute, out var address)
											&& (address.Scheme == Uri.UriSchemeHttp || address.Scheme == Uri.UriSchemeHttps))
											System
												.Diagnostics
													.Process
														.Start(new System.Diagnostics.ProcessStartInfo(url){UseShellExecute=true,Verb="Open"});
									});
				}
		}
		
		private static System.Drawing.Rectangle CreateImageRect(
			this 
			FrameworkElement 				visual)
			{
				if(visual is Window window && window.WindowState == WindowState.Maximized)
					{
						return FindMaximumSize(window);
					}

				var topLeft = visual
						.PointToScreen(new System.Windows.Point(0,0));
				
				var bottomRight = visual
								.PointToScreen(new System.Windows.Point(visual.ActualWidth,visual.ActualHeight));

				var width 	= (Int32)Math.Abs((bottomRight.X - topLeft.X));
				var height 	= (Int32)Math.Abs((bottomRight.Y - topLeft.Y));
				
				// Min and Abs keep the rectangle valid whichever way the corners map. Corners
				// (100,50) and (500,350) give x 100, y 50, width 400 and height 300, with any
				// fractions truncated.
				return new System.Drawing.Rectangle((Int32)Math.Min(topLeft.X,bottomRight.X),(Int32)Math.Min(topLeft.Y,bottomRight.Y),width,height);
			}

		private static System.Drawing.Rectangle FindMaximumSize(Window window)
			{
				var source = (HwndSource)PresentationSource.FromVisual(window);
				
				if(source == null)
					return default;

				return System.Windows.Forms.Screen
						.FromHandle(
							source.Handle).WorkingArea;
			}
		
		private static Byte[] WriteBitmapToMemory(
			Image				bitmap)
			{
				using(var ms = new System.IO.MemoryStream())
					{
						bitmap.Save(
									ms, 
									System.Drawing.Imaging.ImageFormat.Png);
						
						var result = ms.ToArray();
						
						return result;
					}
			}
		
		
		/// <summary>
		/// The caller owns the returned bitmap and must dispose it; the Graphics object is released
		/// before the bitmap is returned.
		/// </summary>
		private static Bitmap CreateBitmap(
			System.Drawing.Rectangle 		rect)
			{
				var s = new Bitmap(
									rect.Width,
									rect.Height);

				using(var graph = System.Drawing.Graphics.FromImage(s))
					{
						graph
							.CopyFromScreen(
											rect.X,rect.Y,
											0,
											0,
											new System.Drawing.Size(
																	rect.Width,
																	rect.Height));
					}
					
				return s;
			}
}
