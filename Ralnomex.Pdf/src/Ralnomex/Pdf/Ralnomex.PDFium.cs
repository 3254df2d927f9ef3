/*
 * Wraps the PDFiumCore bindings of the native PDF engine in internal static methods. While locking
 * is enabled, each engine call made here runs inside one shared monitor, _lockObject. Results are
 * adapted for callers: native ints become bools by comparing with zero, and native int codes are
 * cast to enums. Ref and out results are copied through locals, and managed arrays are pinned with
 * GCHandle while the engine writes into them. Most string results take two calls: one asks the
 * engine for a size, the other fills a UTF-16 buffer that is decoded and stripped of trailing
 * zeros. The public members only forward initialization and switch the lock on or off.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using PDFiumCore;

namespace Ralnomex.Pdf
{
	public static class Pdfium
	{
		/// <summary>
		/// Forwards to Initializer. None of the wrappers below consult this flag, so initialization
		/// has to happen before they are called.
		/// </summary>
		public static bool IsInitialize => Initializer.IsInitialized;

		public static void Initialize() => Initializer.Initialize();

		/// <summary>
		/// When set to false, every wrapper calls the engine directly on the calling thread without
		/// entering _lockObject. The flag is read at each call, so a change applies from the next
		/// call onward.
		/// </summary>
		public static void EnableLock(bool enable) => _enableLock = enable;

		#region fpdf_doc.h

		/// <summary>
		/// Each wrapper hands a lambda to Lock, so the native call and its return value pass
		/// through the shared monitor. The arguments are captured by the lambda rather than copied
		/// into it.
		/// </summary>
		internal static uint FPDF_GetLastError()
		{
			return Lock(() => { return fpdfview.FPDF_GetLastError(); });
		}

		internal static FpdfDocumentT FPDF_LoadCustomDocument(FPDF_FILEACCESS pFileAccess, string password)
		{
			return Lock(() => { return fpdfview.FPDF_LoadCustomDocument(pFileAccess, password); });
		}

		internal static int FPDF_GetPageCount(FpdfDocumentT document)
		{
			return Lock(() => { return fpdfview.FPDF_GetPageCount(document); });
		}

		internal static void FPDF_CloseDocument(FpdfDocumentT document)
		{
			Lock(() => { fpdfview.FPDF_CloseDocument(document); });
		}

		internal static int FPDF_GetFileVersion(FpdfDocumentT doc, ref int fileVersion)
		{
			// A lambda cannot capture a ref parameter. The value is therefore copied to a local,
			// the local is passed by ref inside the lock, and the engine's value is copied back
			// after the lock is released.
			var fVersion = fileVersion;
			var b = Lock(() => { return fpdfview.FPDF_GetFileVersion(doc, ref fVersion); });
			fileVersion = fVersion;
			return b;
		}

		internal static int FPDF_GetPageSizeByIndexF(FpdfDocumentT document, int page_index, FS_SIZEF_ size)
		{
			return Lock(() => { return fpdfview.FPDF_GetPageSizeByIndexF(document, page_index, size); });
		}

		internal static FpdfDocumentT FPDF_CreateNewDocument()
		{
			return Lock(() => { return fpdf_edit.FPDF_CreateNewDocument(); });
		}

		/// <summary>
		/// Unlike the string helpers further down, the caller supplies the raw buffer and its
		/// length here, so sizing and decoding happen outside this class.
		/// </summary>
		internal static uint FPDF_GetMetaText(FpdfDocumentT document, string tag, IntPtr buffer, uint buflen)
		{
			return Lock(() => { return fpdf_doc.FPDF_GetMetaText(document, tag, buffer, buflen); });
		}

		internal static int FPDF_SaveAsCopy(FpdfDocumentT document, FPDF_FILEWRITE_ pFileWrite, uint flags)
		{
			return Lock(() => { return fpdf_save.FPDF_SaveAsCopy(document, pFileWrite, flags); });
		}

		internal static int FPDF_SaveWithVersion(FpdfDocumentT document, FPDF_FILEWRITE_ pFileWrite, uint flags, int fileVersion)
		{
			return Lock(() => { return fpdf_save.FPDF_SaveWithVersion(document, pFileWrite, flags, fileVersion); });
		}

		internal static int FPDF_ImportPages(FpdfDocumentT dest_doc, FpdfDocumentT src_doc, string pagerange, int index)
		{
			return Lock(() => { return fpdf_ppo.FPDF_ImportPages(dest_doc, src_doc, pagerange, index); });
		}

		/// <summary>
		/// The page handle returned here is what the page, text, render and annotation wrappers
		/// take, and FPDF_ClosePage releases it.
		/// </summary>
		internal static FpdfPageT FPDF_LoadPage(FpdfDocumentT document, int page_index)
		{
			return Lock(() => { return fpdfview.FPDF_LoadPage(document, page_index); });
		}

		internal static void FPDFPageDelete(FpdfDocumentT document, int page_index)
		{
			Lock(() => { fpdf_edit.FPDFPageDelete(document, page_index); });
		}

		/// <summary>
		/// The text page made here is the handle taken by the FPDFText and FPDFLink web-link
		/// wrappers, and FPDFTextClosePage releases it.
		/// </summary>
		internal static FpdfTextpageT FPDFTextLoadPage(FpdfPageT page)
		{
			return Lock(() => { return fpdf_text.FPDFTextLoadPage(page); });
		}

		internal static void FPDFTextClosePage(FpdfTextpageT text_page)
		{
			Lock(() => { fpdf_text.FPDFTextClosePage(text_page); });
		}

		internal static FpdfPageT FPDFPageNew(FpdfDocumentT document, int page_index, double width, double height)
		{
			return Lock(() => { return fpdf_edit.FPDFPageNew(document, page_index, width, height); });
		}

		#endregion

		#region fpdf_edit.h

		internal static float FPDF_GetPageWidthF(FpdfPageT handle)
		{
			return Lock(() => { return fpdfview.FPDF_GetPageWidthF(handle); });
		}

		internal static float FPDF_GetPageHeightF(FpdfPageT handle)
		{
			return Lock(() => { return fpdfview.FPDF_GetPageHeightF(handle); });
		}

		internal static int FPDFPageGenerateContent(FpdfPageT handle)
		{
			return Lock(() => { return fpdf_edit.FPDFPageGenerateContent(handle); });
		}

		internal static void FPDF_ClosePage(FpdfPageT handle)
		{
			Lock(() => { fpdfview.FPDF_ClosePage(handle); });
		}

		internal static FpdfBitmapT FPDFBitmapCreate(int width, int height, int alpha)
		{
			return Lock(() => { return fpdfview.FPDFBitmapCreate(width, height, alpha); });
		}

		internal static FpdfBitmapT FPDFBitmapCreateEx(int width, int height, int format, IntPtr first_scan, int stride)
		{
			return Lock(() => { return fpdfview.FPDFBitmapCreateEx(width, height, format, first_scan, stride); });
		}

		internal static int FPDFBitmapGetFormat(FpdfBitmapT bitmap)
		{
			return Lock(() => { return fpdfview.FPDFBitmapGetFormat(bitmap); });
		}

		internal static int FPDFBitmapFillRect(FpdfBitmapT bitmap, int left, int top, int width, int height, uint color)
		{
			return Lock(() => { return fpdfview.FPDFBitmapFillRect(bitmap, left, top, width, height, color); });
		}

		/// <summary>
		/// The pointer is returned after the lock is released, so reads and writes through it are
		/// not serialized by _lockObject.
		/// </summary>
		internal static IntPtr FPDFBitmapGetBuffer(FpdfBitmapT bitmap)
		{
			return Lock(() => { return fpdfview.FPDFBitmapGetBuffer(bitmap); });
		}

		internal static int FPDFBitmapGetWidth(FpdfBitmapT bitmap)
		{
			return Lock(() => { return fpdfview.FPDFBitmapGetWidth(bitmap); });
		}

		internal static int FPDFBitmapGetHeight(FpdfBitmapT bitmap)
		{
			return Lock(() => { return fpdfview.FPDFBitmapGetHeight(bitmap); });
		}

		internal static int FPDFBitmapGetStride(FpdfBitmapT bitmap)
		{
			return Lock(() => { return fpdfview.FPDFBitmapGetStride(bitmap); });
		}

		internal static void FPDFBitmapDestroy(FpdfBitmapT bitmap)
		{
			Lock(() => { fpdfview.FPDFBitmapDestroy(bitmap); });
		}

		internal static int FPDFPageGetArtBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top)
		{
			// The incoming values are passed in through locals, and the four edges are copied back
			// whatever code the engine returns, so a caller has to check the result before
			// trusting them. The other page-box getters below follow the same pattern.
			var l = left;
			var b = bottom;
			var r = right;
			var t = top;

			var a = Lock(() => { return fpdf_transformpage.FPDFPageGetArtBox(page, ref l, ref b, ref r, ref t); });

			left = l;
			bottom = b;
			right = r;
			top = t;
			return a;
		}

		internal static void FPDFPageSetArtBox(FpdfPageT page, float left, float bottom, float right, float top)
		{
			Lock(() => { fpdf_transformpage.FPDFPageSetArtBox(page, left, bottom, right, top); });
		}

		internal static int FPDFPageGetBleedBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top)
		{
			var l = left;
			var b = bottom;
			var r = right;
			var t = top;

			var a = Lock(() => { return fpdf_transformpage.FPDFPageGetBleedBox(page, ref l, ref b, ref r, ref t); });

			left = l;
			bottom = b;
			right = r;
			top = t;
			return a;
		}

		internal static void FPDFPageSetBleedBox(FpdfPageT page, float left, float bottom, float right, float top)
		{
			Lock(() => { fpdf_transformpage.FPDFPageSetBleedBox(page, left, bottom, right, top); });
		}

		internal static int FPDFPageGetCropBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top)
		{
			var l = left;
			var b = bottom;
			var r = right;
			var t = top;

			var a = Lock(() => { return fpdf_transformpage.FPDFPageGetCropBox(page, ref l, ref b, ref r, ref t); });

			left = l;
			bottom = b;
			right = r;
			top = t;
			return a;
		}

		internal static void FPDFPageSetCropBox(FpdfPageT page, float left, float bottom, float right, float top)
		{
			Lock(() => { fpdf_transformpage.FPDFPageSetCropBox(page, left, bottom, right, top); });
		}

		internal static int FPDFPageGetMediaBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top)
		{
			var l = left;
			var b = bottom;
			var r = right;
			var t = top;

			var a = Lock(() => { return fpdf_transformpage.FPDFPageGetMediaBox(page, ref l, ref b, ref r, ref t); });

			left = l;
			bottom = b;
			right = r;
			top = t;
			return a;
		}

		internal static void FPDFPageSetMediaBox(FpdfPageT page, float left, float bottom, float right, float top)
		{
			Lock(() => { fpdf_transformpage.FPDFPageSetMediaBox(page, left, bottom, right, top); });
		}

		internal static int FPDFPageGetTrimBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top)
		{
			var l = left;
			var b = bottom;
			var r = right;
			var t = top;

			var a = Lock(() => { return fpdf_transformpage.FPDFPageGetTrimBox(page, ref l, ref b, ref r, ref t); });

			left = l;
			bottom = b;
			right = r;
			top = t;
			return a;
		}

		internal static void FPDFPageSetTrimBox(FpdfPageT page, float left, float bottom, float right, float top)
		{
			Lock(() => { fpdf_transformpage.FPDFPageSetTrimBox(page, left, bottom, right, top); });
		}

		internal static PageRotate FPDFPageGetRotation(FpdfPageT page)
		{
			// Rotation crosses the boundary as a plain int. C# enum casts do no range check, so an
			// engine value outside PageRotate is kept as an unnamed PageRotate value.
			return Lock(() => { return (PageRotate)fpdf_edit.FPDFPageGetRotation(page); });
		}

		internal static void FPDFPageSetRotation(FpdfPageT page, PageRotate rotate)
		{
			Lock(() => { fpdf_edit.FPDFPageSetRotation(page, (int)rotate); });
		}

		internal static int FPDFPageHasTransparency(FpdfPageT page)
		{
			return Lock(() => { return fpdf_edit.FPDFPageHasTransparency(page); });
		}

		internal static int FPDFDeviceToPage(FpdfPageT page, int start_x, int start_y, int size_x, int size_y, PageRotate rotate, int device_x, int device_y, ref double page_x, ref double page_y)
		{
			// The same copy-through pattern is used for the output coordinates. Rotation is passed
			// to the engine as the int value of PageRotate.
			var px = page_x;
			var py = page_y;

			var b = Lock(() => { return fpdfview.FPDF_DeviceToPage(page, start_x, start_y, size_x, size_y, (int)rotate, device_x, device_y, ref px, ref py); });

			page_x = px;
			page_y = py;
			return b;
		}

		internal static int FPDFPageToDevice(FpdfPageT page, int start_x, int start_y, int size_x, int size_y, PageRotate rotate, double page_x, double page_y, ref int device_x, ref int device_y)
		{
			var dx = device_x;
			var dy = device_y;

			var b = Lock(() => { return fpdfview.FPDF_PageToDevice(page, start_x, start_y, size_x, size_y, (int)rotate, page_x, page_y, ref dx, ref dy); });

			device_x = dx;
			device_y = dy;
			return b;
		}

		internal static void FPDFPageTransformAnnots(FpdfPageT page, double a, double b, double c, double d, double e, double f)
		{
			Lock(() => { fpdf_edit.FPDFPageTransformAnnots(page, a, b, c, d, e, f); });
		}

		internal static int FPDFPageTransFormWithClip(FpdfPageT page, FS_MATRIX_ matrix, FS_RECTF_ clipRect)
		{
			return Lock(() => { return fpdf_transformpage.FPDFPageTransFormWithClip(page, matrix, clipRect); });
		}

		internal static int FPDFPageFlatten(FpdfPageT page, FlattenFlags nFlag)
		{
			// FlattenFlags is passed as its int value, and the engine's int result is returned
			// unchanged.
			return Lock(() => { return fpdf_flatten.FPDFPageFlatten(page, (int)nFlag); });
		}

		internal static void FPDFRenderPageBitmap(FpdfBitmapT bitmap, FpdfPageT page, int start_x, int start_y, int size_x, int size_y, PageRotate rotate, RenderFlags flags)
		{
			// Rotation and RenderFlags are cast to their int values. The call returns nothing, so
			// a failed render is not reported here.
			Lock(() => { fpdfview.FPDF_RenderPageBitmap(bitmap, page, start_x, start_y, size_x, size_y, (int)rotate, (int)flags); });
		}

		internal static void FPDF_RenderPageBitmapWithMatrix(FpdfBitmapT bitmap, FpdfPageT page, Matrix matrix, RectF clipping, RenderFlags flags)
		{
			// The Matrix and RectF are converted to their native structs inside the lock, just
			// before the call.
			Lock(() => { fpdfview.FPDF_RenderPageBitmapWithMatrix(bitmap, page, matrix.ToFS_MATRIX_(), clipping.ToFS_RECTF_(), (int)flags); });
		}

		internal static int FPDF_RenderPageBitmapStart(FpdfBitmapT bitmap, FpdfPageT page, int start_x, int start_y, int size_x, int size_y, PageRotate rotate, RenderFlags flags, IFSDK_PAUSE pause)
		{
			// Progressive rendering is a sequence of calls: start, continue while the engine
			// reports more work, then close. Each step takes the lock separately, so other engine
			// calls can run between the steps.
			return Lock(() => { return fpdf_progressive.FPDF_RenderPageBitmapStart(bitmap, page, start_x, start_y, size_x, size_y, (int)rotate, (int)flags, pause); });
		}

		internal static int FPDF_RenderPageContinue(FpdfPageT page, IFSDK_PAUSE pause)
		{
			return Lock(() => { return fpdf_progressive.FPDF_RenderPageContinue(page, pause); });
		}

		internal static void FPDF_RenderPageClose(FpdfPageT page)
		{
			Lock(() => { fpdf_progressive.FPDF_RenderPageClose(page); });
		}

		internal static int FPDFPage_CountObjects(FpdfPageT page)
		{
			return Lock(() => { return fpdf_edit.FPDFPageCountObjects(page); });
		}

		internal static FpdfPageobjectT FPDFPage_GetObject(FpdfPageT page, int index)
		{
			return Lock(() => { return fpdf_edit.FPDFPageGetObject(page, index); });
		}

		internal static FPDF_PAGEOBJ_TYPE FPDFPageObj_GetType(FpdfPageobjectT pageObject)
		{
			return Lock(() => { return (FPDF_PAGEOBJ_TYPE)fpdf_edit.FPDFPageObjGetType(pageObject); });
		}

		internal static bool FPDFPageObj_GetMatrix(FpdfPageobjectT pageObject, FS_MATRIX_ matrix)
		{
			// The engine's int result becomes true when it is non-zero. The FS_MATRIX_ object is
			// handed through as given.
			return Lock(() => { return fpdf_edit.FPDFPageObjGetMatrix(pageObject, matrix) != 0; });
		}

		internal static bool FPDFPageObj_SetMatrix(FpdfPageobjectT pageObject, FS_MATRIX_ matrix)
		{
			return Lock(() => { return fpdf_edit.FPDFPageObjSetMatrix(pageObject, matrix) != 0; });
		}

		internal static Color? FPDFPageObj_GetStrokeColor(FpdfPageobjectT pageObject)
		{
			// The lambda adapts the native getter to GetColorFunc, whose ref parameters a Func
			// cannot declare. GetColor takes the lock and turns a zero return into null.
			return GetColor((ref uint r, ref uint g, ref uint b, ref uint a) => fpdf_edit.FPDFPageObjGetStrokeColor(pageObject, ref r, ref g, ref b, ref a));
		}

		internal static bool FPDFPageObj_SetStrokeColor(FpdfPageobjectT pageObject, Color color)
		{
			return Lock(() => { return fpdf_edit.FPDFPageObjSetStrokeColor(pageObject, color.R, color.G, color.B, color.A) != 0; });
		}

		internal static Color? FPDFPageObj_GetFillColor(FpdfPageobjectT pageObject)
		{
			return GetColor((ref uint r, ref uint g, ref uint b, ref uint a) => fpdf_edit.FPDFPageObjGetFillColor(pageObject, ref r, ref g, ref b, ref a));
		}

		internal static bool FPDFPageObj_SetFillColor(FpdfPageobjectT pageObject, Color color)
		{
			return Lock(() => { return fpdf_edit.FPDFPageObjSetFillColor(pageObject, color.R, color.G, color.B, color.A) != 0; });
		}

		internal static string FPDFTextObj_GetText(FpdfPageobjectT pageObject, FpdfTextpageT fpdfTextpageT)
		{
			// The lambda forwards the buffer ref and its length. GetString makes the size query
			// and the fill call inside a single lock.
			return GetString((ref ushort buffer, uint length) => fpdf_edit.FPDFTextObjGetText(pageObject, fpdfTextpageT, ref buffer, length));
		}

		internal static bool FPDFText_SetText(FpdfPageobjectT pageObject, string value)
		{
			// SetString encodes the value and passes a ref to its first UTF-16 unit as the buffer
			// argument.
			return SetString((ref ushort buffer) => fpdf_edit.FPDFTextSetText(pageObject, ref buffer), value);
		}

		internal static RectF? FPDFPageObj_GetBounds(FpdfPageobjectT pageObject)
		{
			// GetRect returns null when the engine reports failure, and otherwise builds a RectF
			// from the four edges.
			return GetRect((ref float left, ref float bottom, ref float right, ref float top) => fpdf_edit.FPDFPageObjGetBounds(pageObject, ref left, ref bottom, ref right, ref top));
		}

		internal static FpdfBitmapT FPDFImageObj_GetBitmap(FpdfPageobjectT pageObject)
		{
			return Lock(() => { return fpdf_edit.FPDFImageObjGetBitmap(pageObject); });
		}

		internal static int FPDFPage_GetAnnotCount(FpdfPageT page)
		{
			return Lock(() => { return fpdf_annot.FPDFPageGetAnnotCount(page); });
		}

		internal static FpdfAnnotationT FPDFPage_GetAnnot(FpdfPageT page, int index)
		{
			return Lock(() => { return fpdf_annot.FPDFPageGetAnnot(page, index); });
		}

		internal static FPDF_ANNOT_TYPE FPDFAnnot_GetSubtype(FpdfAnnotationT annot)
		{
			return Lock(() => { return (FPDF_ANNOT_TYPE)fpdf_annot.FPDFAnnotGetSubtype(annot); });
		}

		internal static bool FPDFAnnot_GetRect(FpdfAnnotationT annot, FS_RECTF_ rect)
		{
			return Lock(() => { return fpdf_annot.FPDFAnnotGetRect(annot, rect) != 0; });
		}

		internal static bool FPDFAnnot_SetRect(FpdfAnnotationT annot, FS_RECTF_ rect)
		{
			return Lock(() => { return fpdf_annot.FPDFAnnotSetRect(annot, rect) != 0; });
		}

		internal static Color? FPDFAnnot_GetColor(FpdfAnnotationT annot, FPDFANNOT_COLORTYPE type)
		{
			return GetColor((ref uint r, ref uint g, ref uint b, ref uint a) => fpdf_annot.FPDFAnnotGetColor(annot, type, ref r, ref g, ref b, ref a));
		}

		internal static bool FPDFAnnot_SetColor(FpdfAnnotationT annot, FPDFANNOT_COLORTYPE type, Color color)
		{
			return Lock(() => { return fpdf_annot.FPDFAnnotSetColor(annot, type, color.R, color.G, color.B, color.A) != 0; });
		}

		internal static void FPDFPage_CloseAnnot(FpdfAnnotationT annot)
		{
			// Annotation handles from FPDFPage_GetAnnot and FPDFPage_CreateAnnot are released
			// here.
			Lock(() => { fpdf_annot.FPDFPageCloseAnnot(annot); });
		}

		internal static FpdfAnnotationT FPDFPage_CreateAnnot(FpdfPageT page, FPDF_ANNOT_TYPE type)
		{
			return Lock(() => { return fpdf_annot.FPDFPageCreateAnnot(page, (int)type); });
		}

		internal static bool FPDFPage_DeleteAnnot(FpdfPageT page, int index)
		{
			// Deletes by index on the page, wrapping the engine's remove call.
			return Lock(() => { return fpdf_annot.FPDFPageRemoveAnnot(page, index) != 0; });
		}

		internal static bool FPDFAnnot_HasKey(FpdfAnnotationT annot, string key)
		{
			return Lock(() => { return fpdf_annot.FPDFAnnotHasKey(annot, key) != 0; });
		}

		internal static FPDF_OBJECT_TYPE FPDFAnnot_GetValueType(FpdfAnnotationT annot, string key)
		{
			return Lock(() => { return (FPDF_OBJECT_TYPE)fpdf_annot.FPDFAnnotGetValueType(annot, key); });
		}

		internal static string FPDFAnnot_GetStringValue(FpdfAnnotationT annot, string key)
		{
			return GetString((ref ushort buffer, uint length) => fpdf_annot.FPDFAnnotGetStringValue(annot, key, ref buffer, length));
		}

		internal static bool FPDFAnnot_SetStringValue(FpdfAnnotationT annot, string key, string value)
		{
			return SetString((ref ushort buffer) => fpdf_annot.FPDFAnnotSetStringValue(annot, key, ref buffer), value);
		}

		internal static uint FPDFAnnot_GetInkListCount(FpdfAnnotationT annot)
		{
			return Lock(() => { return fpdf_annot.FPDFAnnotGetInkListCount(annot); });
		}

		internal static PointF[] FPDFAnnot_GetInkListPath(FpdfAnnotationT annot, uint index)
		{
			return Lock(() =>
			{
				// The first call, with a null buffer and zero size, returns the number of points
				// in the path.
				var count = fpdf_annot.FPDFAnnotGetInkListPath(annot, index, null, 0);

				// The array is sized in points, not bytes, and that count is also the buffer size
				// passed to the second call.
				var points = new PointF[count];

				var h = default(GCHandle);
				try
				{
					// Pinning stops the GC from moving the array while the engine writes into its
					// raw address.
					h = GCHandle.Alloc(points, GCHandleType.Pinned);
					// The raw entry point gets the native handle and the pinned address. If it
					// reports a different point count than the first call did, null is returned
					// instead of a partly filled array. With a count of 0, an empty array is
					// returned.
					if (fpdf_annot.__Internal.FPDFAnnotGetInkListPath(annot.__Instance, index, h.AddrOfPinnedObject(), count) != count)
						return null;
					return points;
				}
				finally
				{
					// The handle stays default if Alloc throws, and Free is then skipped.
					if (h != default(GCHandle))
						h.Free();
				}
			});
		}

		internal static int FPDFAnnot_AddInkStroke(FpdfAnnotationT annot, PointF[] points)
		{
			return Lock(() =>
			{
				var h = default(GCHandle);
				try
				{
					h = GCHandle.Alloc(points, GCHandleType.Pinned);
					// The point count is passed as ulong, and the engine writes directly from the
					// pinned array.
					return fpdf_annot.__Internal.FPDFAnnotAddInkStroke(annot.__Instance, h.AddrOfPinnedObject(), (ulong)points.Length);
				}
				finally
				{
					if (h != default(GCHandle))
						h.Free();
				}
			});
		}

		internal static bool FPDFAnnot_RemoveInkList(FpdfAnnotationT annot)
		{
			return Lock(() => { return fpdf_annot.FPDFAnnotRemoveInkList(annot) != 0; });
		}

		internal static BorderF? FPDFAnnot_GetBorder(FpdfAnnotationT annot)
		{
			// The explicit type argument makes the bare default below a null BorderF?. Without it,
			// T would be inferred as BorderF and the failure path would yield a zero border.
			return Lock<BorderF?>(() =>
			{
				float horizontal = default, vertical = default, width = default;
				var r = fpdf_annot.FPDFAnnotGetBorder(annot, ref horizontal, ref vertical, ref width);
				if (r == 0)
					return default;
				// The engine reports horizontal radius, vertical radius, then width. BorderF takes
				// width first, so the values are reordered here.
				return new BorderF(width, horizontal, vertical);
			});
		}

		internal static bool FPDFAnnot_SetBorder(FpdfAnnotationT annot, BorderF border)
		{
			// The fields are passed in the engine's order: horizontal radius, vertical radius,
			// then width.
			return Lock(() => { return fpdf_annot.FPDFAnnotSetBorder(annot, border.HorizontalRadius, border.VerticalRadius, border.Width) != 0; });
		}

		/// <summary>
		/// The name is passed as a UTF-16 buffer with its terminating zero, by ref to its first
		/// element. A null name is passed as an empty one.
		/// </summary>
		internal static FpdfAttachmentT FPDFAnnotAddFileAttachment(FpdfAnnotationT annot, string name)
		{
			ushort buf = default;
			var b = Encoding.Unicode.GetBytes((name ?? string.Empty) + "\0");
			var s = ByteArrayToUshortArray(b);
			if (s.Length == 0)
				return Lock(() => { return fpdf_annot.FPDFAnnotAddFileAttachment(annot, ref buf); });
			return Lock(() => { return fpdf_annot.FPDFAnnotAddFileAttachment(annot, ref s[0]); });
		}

		internal static FpdfAttachmentT FPDFAnnotGetFileAttachment(FpdfAnnotationT annot)
		{
			return Lock(() => { return fpdf_annot.FPDFAnnotGetFileAttachment(annot); });
		}

		internal static string GetStringAP(FpdfAnnotationT annot)
		{
			return Lock(() =>
			{
				ushort buffer = default;
				// The first call, with a zero length, returns the byte count the engine needs,
				// which includes the two-byte terminator.
				var bytesCount = fpdf_annot.FPDFAnnotGetAP(annot, 0, ref buffer, 0);
				// A count under 3 bytes holds at most the terminator, so an empty string is
				// returned without a second call.
				if (bytesCount < 3)
				{
					return string.Empty;
				}
				// The buffer gets twice the byte count in ushorts, which is four times the bytes
				// needed. For a 10-byte answer, 20 ushorts are made and only 5 are written.
				var buf = new ushort[bytesCount * 2];
				bytesCount = fpdf_annot.FPDFAnnotGetAP(annot, 0, ref buf[0], bytesCount);
				// TrimEnd strips the terminator and every unused zero unit left in the oversized
				// buffer.
				return Encoding.Unicode.GetString(UshortArrayToByteArray(buf)).TrimEnd('\0');
			});
		}

		#endregion

		/// <summary>
		/// The members have implicit, sequential values from 0 to 28, and native ints are cast
		/// straight to and from them. Inserting or reordering a member would shift every later
		/// value.
		/// </summary>
		internal enum FPDF_ANNOT_TYPE
		{
			UNKNOWN = 0,
			TEXT,
			LINK,
			FREETEXT,
			LINE,
			SQUARE,
			CIRCLE,
			POLYGON,
			POLYLINE,
			HIGHLIGHT,
			UNDERLINE,
			SQUIGGLY,
			STRIKEOUT,
			STAMP,
			CARET,
			INK,
			POPUP,
			FILEATTACHMENT,
			SOUND,
			MOVIE,
			WIDGET,
			SCREEN,
			PRINTERMARK,
			TRAPNET,
			WATERMARK,
			THREED,
			RICHMEDIA,
			XFAWIDGET,
			REDACT,
		}

		/// <summary>
		/// The values are implicit and sequential from 0, and native type codes are cast straight
		/// to this enum, so member order sets the mapping.
		/// </summary>
		internal enum FPDF_OBJECT_TYPE
		{
			UNKNOWN = 0,
			BOOLEAN,
			NUMBER,
			STRING,
			NAME,
			ARRAY,
			DICTIONARY,
			STREAM,
			NULLOBJ,
			REFERENCE,
		}

		/// <summary>
		/// The values are implicit and sequential from 0, and the page-object type from the engine
		/// is cast straight to this enum.
		/// </summary>
		internal enum FPDF_PAGEOBJ_TYPE
		{
			UNKNOWN = 0,
			TEXT, /**< \brief text object. */
			PATH, /**< \brief path object. */
			IMAGE, /**< \brief image object. */
			SHADING, /**< \brief shading object. */
			FORM, /**< \brief form object. */
		};

		/// <summary>
		/// This field is internal, so other code in the assembly can take the same monitor to group
		/// several wrapper calls. C# lock is reentrant, so wrappers still run while that code holds
		/// it.
		/// </summary>
		internal static readonly object _lockObject = new object();

		#region Private

		/// <summary>
		/// Locking is on by default and is changed only through EnableLock.
		/// </summary>
		private static bool _enableLock = true;

		/// <summary>
		/// Every value-returning wrapper ends here. With locking on, the block runs under the
		/// monitor, and the monitor is released even if the block throws.
		/// </summary>
		private static T Lock<T>(Func<T> block)
		{
			if (_enableLock)
			{
				lock (_lockObject)
					return block();
			}
			else
			{
				return block();
			}
		}

		/// <summary>
		/// Same as Lock&lt;T&gt;, for engine calls that return nothing.
		/// </summary>
		private static void Lock(Action block)
		{
			if (_enableLock)
			{
				lock (_lockObject)
					block();
			}
			else
			{
				block();
			}
		}

		/// <summary>
		/// Func and Action cannot declare ref parameters, so these delegates let lambdas forward
		/// the engine's ref out-values and buffer refs.
		/// </summary>
		private delegate int GetColorFunc(ref uint r, ref uint g, ref uint b, ref uint a);
		private delegate int GetRectFunc(ref float left, ref float bottom, ref float right, ref float top);
		private delegate uint GetStringFunc(ref ushort buffer, uint length);
		private delegate int SetStringFunc(ref ushort buffer);

		private static byte[] UshortArrayToByteArray(ushort[] buffer)
		{
			// Buffer.BlockCopy counts bytes, so the target is twice the ushort count. For example,
			// 3 units become 6 bytes.
			var bytes = new byte[buffer.Length * 2];
			Buffer.BlockCopy(buffer, 0, bytes, 0, bytes.Length);
			return bytes;
		}

		private static ushort[] ByteArrayToUshortArray(byte[] buffer)
		{
			// Callers pass UTF-16 output, whose length is even. For example, "ab" plus a
			// terminator gives 6 bytes, which become 3 ushorts.
			var ushorts = new ushort[buffer.Length / 2];
			Buffer.BlockCopy(buffer, 0, ushorts, 0, buffer.Length);
			return ushorts;
		}

		private static Color? GetColor(GetColorFunc getColorFunc)
		{
			// All four channels and the success flag are read inside one lock and returned as a
			// tuple, so the ref locals never leave the lambda.
			var (success, r, g, b, a) = Lock(() =>
			{
				uint rT = default, gT = default, bT = default, aT = default;
				return (getColorFunc(ref rT, ref gT, ref bT, ref aT) != 0, rT, gT, bT, aT);
			});

			if (!success)
				return default;

			// The channels are passed as the uints the engine wrote.
			return Color.FromRgba(r, g, b, a);
		}

		private static string GetString(GetStringFunc getStringFunc)
		{
			return Lock(() =>
			{
				// The first call passes a dummy ushort and a zero length. The engine returns the
				// needed size in bytes, including the terminator.
				ushort buffer = default;
				var bytesCount = getStringFunc(ref buffer, 0);
				// Bytes are halved into UTF-16 units. For "abc", the engine reports 8 bytes, so 4
				// ushorts are made and the second call is told the buffer holds 8 bytes.
				var buf = new ushort[bytesCount / 2];
				bytesCount = getStringFunc(ref buf[0], bytesCount);
				return Encoding.Unicode.GetString(UshortArrayToByteArray(buf)).TrimEnd('\0');
			});
		}

		/// <summary>
		/// Encodes the value as UTF-16 with its terminating zero and passes a ref to its first
		/// unit. A null value is encoded as an empty string.
		/// </summary>
		private static bool SetString(SetStringFunc setStringFunc, string value)
		{
			// The terminator is appended before encoding, so the native side receives a
			// zero-terminated UTF-16 string.
			var b = Encoding.Unicode.GetBytes((value ?? string.Empty) + "\0");
			var s = ByteArrayToUshortArray(b);

			var r = Lock(() => { return setStringFunc(ref s[0]); });

			return r != 0;
		}

		private static RectF? GetRect(GetRectFunc getRectFunc)
		{
			// The tuple lists top before right, but deconstruction is by position into matching
			// names, so each edge keeps its meaning. The native getter itself receives left,
			// bottom, right, top.
			var (success, left, bottom, top, right) = Lock(() =>
			{
				float rLeft = default, rBottom = default, rTop = default, rRight = default;
				return (getRectFunc(ref rLeft, ref rBottom, ref rRight, ref rTop) != 0, rLeft, rBottom, rTop, rRight);
			});

			if (!success)
				return default;

			// The edges are passed to RectF in the order left, top, right, bottom.
			return new RectF(left, top, right, bottom);
		}

		#endregion Private

		#region PDFiumCore functions

		internal static uint FPDF_CountNamedDests(FpdfDocumentT document)
		{
			return Lock(() => { return fpdfview.FPDF_CountNamedDests(document); });
		}

		internal static FpdfDestT FPDF_GetNamedDestByName(FpdfDocumentT document, string name)
		{
			return Lock(() => { return fpdfview.FPDF_GetNamedDestByName(document, name); });
		}

		internal static int FPDFDest_GetDestPageIndex(FpdfDocumentT document, FpdfDestT dest)
		{
			return Lock(() => { return fpdf_doc.FPDFDestGetDestPageIndex(document, dest); });
		}

		internal static FpdfDestT FPDF_GetNamedDest(FpdfDocumentT document, int index, out string name)
		{
			// The name and the destination are produced together inside one lock and returned as a
			// tuple, because a lambda cannot assign the out parameter.
			var (dest, result) = Lock(() =>
			{
				int outBufferLen = 0;
				// A zero pointer asks only for the name length in bytes, which the engine writes
				// into outBufferLen.
				var destT = fpdfview.FPDF_GetNamedDest(document, index, IntPtr.Zero, ref outBufferLen);

				// A zero-length answer gives an empty array, and the name then decodes to an empty
				// string.
				var bytes = new byte[outBufferLen];
				var h = GCHandle.Alloc(bytes, GCHandleType.Pinned);
				try
				{
					// This second call fills the pinned byte array, and its destination handle
					// replaces the one from the size query.
					destT = fpdfview.FPDF_GetNamedDest(document, index, h.AddrOfPinnedObject(), ref outBufferLen);
				}
				finally
				{
					h.Free();
				}

				// The bytes are UTF-16, and trailing zeros, the terminator included, are removed.
				var nameT = Encoding.Unicode.GetString(bytes).TrimEnd('\0');
				return (destT, nameT);
			});

			name = result;

			return dest;
		}

		internal static bool FPDFDest_GetLocationInPage(FpdfDestT dest, ref float? x, ref float? y, ref float? zoom)
		{
			var (r, x1, y1, z1) = Lock(() =>
			{
				// The engine reports each coordinate together with a flag saying whether it is
				// present.
				float x1T = default, y1T = default, z1T = default;
				int hasX = default, hasY = default, hasZ = default;
				var rT = PDFiumCore.fpdf_doc.FPDFDestGetLocationInPage(dest, ref hasX, ref hasY, ref hasZ, ref x1T, ref y1T, ref z1T) != 0;
				float? xT = null, yT = null, zT = null;
				// Each coordinate that the engine marks absent stays null rather than taking the
				// engine's raw value.
				if (hasX != 0)
					xT = x1T;

				if (hasY != 0)
					yT = y1T;

				if (hasZ != 0)
					zT = z1T;

				return (rT, xT, yT, zT);
			});

			x = x1;
			y = y1;
			zoom = z1;

			// This is true when the engine call succeeded. The three values are copied to the ref
			// parameters whether or not it did.
			return r;
		}

		internal static FpdfLinkT FPDFLink_GetLinkAtPoint(FpdfPageT page, double x, double y)
		{
			return Lock(() => { return fpdf_doc.FPDFLinkGetLinkAtPoint(page, x, y); });
		}

		internal static bool FPDFLink_GetAnnotRect(FpdfLinkT link, FS_RECTF_ rect)
		{
			return Lock(() => { return fpdf_doc.FPDFLinkGetAnnotRect(link, rect) != 0; });
		}

		internal static FpdfDestT FPDFLink_GetDest(FpdfDocumentT document, FpdfLinkT link)
		{
			return Lock(() => { return fpdf_doc.FPDFLinkGetDest(document, link); });
		}

		internal static FpdfActionT FPDFLink_GetAction(FpdfLinkT link)
		{
			return Lock(() => { return fpdf_doc.FPDFLinkGetAction(link); });
		}

		internal static FpdfDestT FPDFAction_GetDest(FpdfDocumentT document, FpdfActionT action)
		{
			return Lock(() => { return fpdf_doc.FPDFActionGetDest(document, action); });
		}

		internal static FpdfPagelinkT FPDFLinkLoadWebLinks(FpdfTextpageT text_page)
		{
			return Lock(() => { return fpdf_text.FPDFLinkLoadWebLinks(text_page); });
		}

		internal static int FPDFLinkCountRects(FpdfPagelinkT link_page, int link_index)
		{
			return Lock(() => { return fpdf_text.FPDFLinkCountRects(link_page, link_index); });
		}

		internal static void FPDFLinkCloseWebLinks(FpdfPagelinkT link_page)
		{
			Lock(() => { fpdf_text.FPDFLinkCloseWebLinks(link_page); });
		}

		internal static bool FPDFLinkGetRect(FpdfPagelinkT link_page, int link_index, int rect_index, ref double left, ref double top, ref double right, ref double bottom)
		{
			// The same copy-through pattern is used. Here the native order left, top, right,
			// bottom matches the parameters, and the bool comes from comparing the result with
			// zero.
			var rLeft = left;
			var rTop = top;
			var rRight = right;
			var rBottom = bottom;

			var b = Lock(() => { return fpdf_text.FPDFLinkGetRect(link_page, link_index, rect_index, ref rLeft, ref rTop, ref rRight, ref rBottom); });

			left = rLeft;
			top = rTop;
			right = rRight;
			bottom = rBottom;
			return b != 0;
		}

		internal static int FPDFLinkCountWebLinks(FpdfPagelinkT link_page)
		{
			return Lock(() => { return fpdf_text.FPDFLinkCountWebLinks(link_page); });
		}

		internal static string FPDFLinkGetURL(FpdfPagelinkT link_page, int link_index)
		{
			return Lock(() =>
			{
				ushort buffer = default;
				// The size query for a URL counts UTF-16 characters, terminator included, not
				// bytes.
				var bytesCount = fpdf_text.FPDFLinkGetURL(link_page, link_index, ref buffer, 0);
				// One ushort is allocated per reported character, and the same count is passed
				// back as the buffer length.
				var buf = new ushort[bytesCount];
				bytesCount = fpdf_text.FPDFLinkGetURL(link_page, link_index, ref buf[0], bytesCount);
				return Encoding.Unicode.GetString(UshortArrayToByteArray(buf)).TrimEnd('\0');
			});
		}

		internal static int FPDFTextCountChars(FpdfTextpageT text_page)
		{
			return Lock(() => { return fpdf_text.FPDFTextCountChars(text_page); });
		}

		/// <summary>
		/// The native count is in characters. Doubling it gives extra room, one more unit keeps
		/// room for the terminator when the count is 0, and the unused zero units are trimmed
		/// after decoding.
		/// </summary>
		internal static string FPDFTextGetBoundedText(FpdfTextpageT text_page, double left, double top, double right, double bottom)
		{
			return Lock(() =>
			{
				ushort buffer = default;
				var bytesCount = fpdf_text.FPDFTextGetBoundedText(text_page, left, top, right, bottom, ref buffer, 0);
				var buf = new ushort[bytesCount * 2 + 1];
				bytesCount = fpdf_text.FPDFTextGetBoundedText(text_page, left, top, right, bottom, ref buf[0], bytesCount);
				return Encoding.Unicode.GetString(UshortArrayToByteArray(buf)).TrimEnd('\0');
			});
		}

		internal static uint FPDFTextGetUnicode(FpdfTextpageT text_page, int index)
		{
			return Lock(() => { return fpdf_text.FPDFTextGetUnicode(text_page, index); });
		}

		internal static int FPDFTextGetCharBox(FpdfTextpageT text_page, int index, ref double left, ref double top, ref double right, ref double bottom)
		{
			var l = left;
			var t = top;
			var r = right;
			var b = bottom;
			// The native call takes left, right, bottom, top in that order. The locals are passed
			// in that order, while the parameters of this method read left, top, right, bottom.
			var a = Lock(() => { return fpdf_text.FPDFTextGetCharBox(text_page, index, ref l, ref r, ref b, ref t); });

			left = l;
			top = t;
			right = r;
			bottom = b;
			return a;
		}

		internal static int FPDFTextGetCharIndexAtPos(FpdfTextpageT text_page, double x, double y, double xTolerance, double yTolerance)
		{
			return Lock(() => { return fpdf_text.FPDFTextGetCharIndexAtPos(text_page, x, y, xTolerance, yTolerance); });
		}

		internal static double FPDFTextGetFontSize(FpdfTextpageT text_page, int index)
		{
			return Lock(() => { return fpdf_text.FPDFTextGetFontSize(text_page, index); });
		}

		/// <summary>
		/// The engine writes count characters plus a terminator. Twice count ushorts plus one
		/// leaves room for that, also when count is 0, and the leftover zeros are trimmed.
		/// </summary>
		internal static string FPDFTextGetText(FpdfTextpageT text_page, int start_index, int count)
		{
			return Lock(() =>
			{
				// For a count of 4, this allocates 9 ushorts, which decode to 18 bytes before the
				// zeros are trimmed.
				var buffer = new ushort[count * 2 + 1];
				fpdf_text.FPDFTextGetText(text_page, start_index, count, ref buffer[0]);

				return Encoding.Unicode.GetString(UshortArrayToByteArray(buffer)).TrimEnd('\0');
			});
		}

		internal static int FPDFTextCountRects(FpdfTextpageT text_page, int start_index, int count)
		{
			return Lock(() => { return fpdf_text.FPDFTextCountRects(text_page, start_index, count); });
		}

		internal static int FPDFTextGetRect(FpdfTextpageT text_page, int rect_index, ref double left, ref double top, ref double right, ref double bottom)
		{
			var l = left;
			var t = top;
			var r = right;
			var b = bottom;

			// The native order left, top, right, bottom matches the parameters, so no reordering
			// is needed.
			var a = Lock(() => { return fpdf_text.FPDFTextGetRect(text_page, rect_index, ref l, ref t, ref r, ref b); });
			left = l;
			top = t;
			right = r;
			bottom = b;
			return a;
		}

		internal static int FPDFDocGetAttachmentCount(FpdfDocumentT document)
		{
			return Lock(() => { return fpdf_attachment.FPDFDocGetAttachmentCount(document); });
		}

		/// <summary>
		/// The name is encoded to UTF-16 with its terminating zero inside the lock, and a ref to its
		/// first unit is passed to the engine.
		/// </summary>
		internal static FpdfAttachmentT FPDFDocAddAttachment(FpdfDocumentT document, string name)
		{
			return Lock(() =>
			{
				// In C#, concatenating a null name with "\0" gives just "\0", so a null name is
				// passed as an empty, terminated string.
				var bytes = Encoding.Unicode.GetBytes(name + "\0");
				var ushorts = ByteArrayToUshortArray(bytes);
				return fpdf_attachment.FPDFDocAddAttachment(document, ref ushorts[0]);
			});
		}

		internal static FpdfAttachmentT FPDFDocGetAttachment(FpdfDocumentT document, int index)
		{
			return Lock(() => { return fpdf_attachment.FPDFDocGetAttachment(document, index); });
		}

		internal static bool FPDFDocDeleteAttachment(FpdfDocumentT document, int index)
		{
			return Lock(() => { return fpdf_attachment.FPDFDocDeleteAttachment(document, index) != 0; });
		}

		/// <summary>
		/// Each engine call runs inside the lock. The first call returns the size, which is used as
		/// the ushort count for the buffer.
		/// </summary>
		internal static string FPDFAttachmentGetName(FpdfAttachmentT attachment)
		{
			ushort buffer = default;
			// The two calls take the lock separately, so other engine calls can run between the
			// size query and the fill.
			var bytesCount = Lock(() => { return fpdf_attachment.FPDFAttachmentGetName(attachment, ref buffer, 0); });
			// The size answer is used directly as the ushort count, so the buffer holds at least
			// as many units as are needed.
			var buf = new ushort[bytesCount];
			bytesCount = Lock(() => { return fpdf_attachment.FPDFAttachmentGetName(attachment, ref buf[0], bytesCount); });
			return Encoding.Unicode.GetString(UshortArrayToByteArray(buf)).TrimEnd('\0');
		}

		internal static bool FPDFAttachmentHasKey(FpdfAttachmentT attachment, string key)
		{
			return Lock(() => { return fpdf_attachment.FPDFAttachmentHasKey(attachment, key) != 0; });
		}

		internal static FPDF_OBJECT_TYPE FPDFAttachmentGetValueType(FpdfAttachmentT attachment, string key)
		{
			return Lock(() => { return (FPDF_OBJECT_TYPE)fpdf_attachment.FPDFAttachmentGetValueType(attachment, key); });
		}

		internal static bool FPDFAttachmentSetStringValue(FpdfAttachmentT attachment, string key, string value)
		{
			return Lock(() =>
			{
				// A null value is encoded as an empty string, and a terminator is appended before
				// the ref to the first unit is passed.
				var bytes = Encoding.Unicode.GetBytes((value ?? string.Empty) + "\0");
				var ushorts = ByteArrayToUshortArray(bytes);
				return fpdf_attachment.FPDFAttachmentSetStringValue(attachment, key, ref ushorts[0]);
			}) != 0;
		}

		internal static string FPDFAttachmentGetStringValue(FpdfAttachmentT attachment, string key)
		{
			return Lock(() =>
			{
				ushort buffer = default;
				var bytesCount = fpdf_attachment.FPDFAttachmentGetStringValue(attachment, key, ref buffer, 0);
				// The byte count is halved into UTF-16 units. For example, 6 bytes give 3 ushorts,
				// and the second call is told 6 bytes.
				var buf = new ushort[bytesCount / 2];
				bytesCount = fpdf_attachment.FPDFAttachmentGetStringValue(attachment, key, ref buf[0], bytesCount);
				return Encoding.Unicode.GetString(UshortArrayToByteArray(buf)).TrimEnd('\0');
			});
		}

		/// <summary>
		/// Runs inside the lock. The array is pinned only for this call, with its byte length
		/// passed as uint.
		/// </summary>
		internal static bool FPDFAttachmentSetFile(FpdfAttachmentT attachment, FpdfDocumentT document, byte[] file)
		{
			// The pin is taken before the lock and released in the finally block, even if the
			// engine call throws.
			var g = GCHandle.Alloc(file, GCHandleType.Pinned);
			try
			{
				return Lock(() => { return fpdf_attachment.FPDFAttachmentSetFile(attachment, document, g.AddrOfPinnedObject(), (uint)file.Length); }) != 0;
			}
			finally
			{
				g.Free();
			}
		}

		/// <summary>
		/// Each engine call runs inside the lock. The first call with a zero pointer reports the
		/// size and returns 0 when there is no file, and buffer is then left unchanged. The second
		/// call fills the array, which is handed back even if that call fails.
		/// </summary>
		internal static bool FPDFAttachmentGetFile(FpdfAttachmentT attachment, ref byte[] buffer)
		{
			uint rawLength = default;
			if (Lock(() => { return fpdf_attachment.FPDFAttachmentGetFile(attachment, IntPtr.Zero, 0, ref rawLength); }) == 0)
				return false;

			// The second call writes rawLength through its ref, so the array size is kept in a
			// separate copy that the call cannot change.
			var length = rawLength;

			var bytes = new byte[length];
			var h = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			try
			{
				var r = Lock(() => { return fpdf_attachment.FPDFAttachmentGetFile(attachment, h.AddrOfPinnedObject(), length, ref rawLength); }) != 0;
				buffer = bytes;
				return r;
			}
			finally
			{
				// The handle is freed even when the engine call throws. In that case the ref
				// buffer has not been assigned.
				h.Free();
			}
		}

		#endregion PDFiumCore functions
	}
}
