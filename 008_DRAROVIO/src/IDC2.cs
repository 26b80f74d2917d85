/*
 * Declares the managed view of a native COM drawing-context interface, so C# code can call it
 * through its vtable. Its methods cover several areas: the view transform (scale, rotation, screen
 * and map rectangles, map centre) and conversion between screen and world points; GDI-style pens,
 * brushes, fonts, shapes and polygons; text in ANSI and wide forms; and GL-mode calls with 3D
 * points. Every method is marked PreserveSig, so each native return value arrives exactly as
 * declared and no HRESULT is checked or turned into an exception. Several calls exchange data
 * through ref structs or caller-supplied arrays rather than return values.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DRAROVIO
{
	/// <summary>
	/// The Guid is the identity used when the interface is requested from the native object.
	/// InterfaceIsIUnknown places Destroy right after the three IUnknown slots. Slots follow
	/// declaration order, so every entry, including the mt-numbered ones, holds a place: inserting,
	/// removing or reordering any line shifts all later slots and calls the wrong native method.
	/// </summary>
	[ComImport]
    [Guid("DF7ACFE0-BC8F-11D4-9D64-A52F3D0D737C")] 
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

	// ==================================================================
	public interface IDC2 
	{
		[PreserveSig]     void Destroy();
		[PreserveSig]     IntPtr GetHandle();
		[PreserveSig]     IntPtr SetHandle(IntPtr dc);
		[PreserveSig]     double GetRotation();
		[PreserveSig]     void SetRotation(double v);
		[PreserveSig]     double GetScale();
		[PreserveSig]     void SetScale(double v);
		[PreserveSig]     void GetScrRect(ref Rectangle r);
		[PreserveSig]     void SetScrRect(ref Rectangle r);
		[PreserveSig]     void GetMapRect(ref LRect_t r);  
		[PreserveSig]     void SetMapRect(ref LRect_t r);
		[PreserveSig]     void GetMapCenter(ref pt2D_t mc);  
		[PreserveSig]     void SetMapCenter(ref pt2D_t mc);
		/// <summary>
		/// Both calls set the whole transform at once. SetXForm1 builds it from a map scale, a
		/// world centre, a screen rectangle and a rotation. SetXForm2 builds it from a screen
		/// rectangle, a world rectangle, a rotation and a scale.
		/// </summary>
		[PreserveSig]     void SetXForm1(double mScale, ref pt2D_t mc, ref Rectangle sRect, double Rot);  
		[PreserveSig]     void SetXForm2(ref Rectangle sr, ref LRect_t wr, double rot, double sca);
		/// <summary>
		/// The struct parameters are passed by ref, so the native side gets pointers. The point
		/// being written must be an initialised local on the caller's side, and its new value is
		/// visible after the call.
		/// </summary>
		[PreserveSig]     void ScreenToWorld(ref Point dp, ref pt2D_t lp);  
		[PreserveSig]     void WorldToScreen(ref pt2D_t lp, ref Point dp); 
		[PreserveSig]     void ZoomIn();
		[PreserveSig]     void ZoomOut();
		[PreserveSig]     void ZoomRect(ref Rectangle wr);  
		[PreserveSig]     void RotCW();
		[PreserveSig]     void RotCCW();    
		[PreserveSig]     void Scroll(int dx, int dy);
		[PreserveSig]     void OriginRect(ref LRect_t r);  
		/// <summary>
		/// The setter passes a single byte. The getter's bool return is marshalled as a 4-byte
		/// Win32 BOOL, so any nonzero value from native code reads as true.
		/// </summary>
		[PreserveSig]     void SetAllowDraw(byte v);
		[PreserveSig]     bool GetAllowDraw();
		[PreserveSig]     int  PixelsPerInch(); 
		[PreserveSig]     void SetBkMode(int iBkMode);
		[PreserveSig]     uint SetTextAlign(uint fMode);
		[PreserveSig]     void SetTextColor(uint color);
		[PreserveSig]     int  setROP2(int fnDrawMode);
		[PreserveSig]     void SetViewPortOrg(int x,int y,ref Point pt);  
		[PreserveSig]     void SetHollowBrush();
		[PreserveSig]     void SetBrush(uint color);
		[PreserveSig]     void SetPen(int style, int width, uint color);
		[PreserveSig]     Font SetFont(Font font);                      
		[PreserveSig]     bool SetVoV(double x,double y,double z);
		[PreserveSig]     bool glCircle(double x,double y,double zLevel, 
                                      double radius,int segments);
		[PreserveSig]     bool GetVOV(ref pt3D_t mc);   
		[PreserveSig]     void SetData(IntPtr p);
		[PreserveSig]     IntPtr UserData();  
		[PreserveSig]     void mt04();
		[PreserveSig]     void mt05();
		[PreserveSig]     void Line2D(ref pt2D_t lp1, ref pt2D_t lp2); 
		[PreserveSig]     void mt06();
		[PreserveSig]     void mt07();
		[PreserveSig]     void mt08();
		[PreserveSig]     void mt09();
		[PreserveSig]     void mt10();
		[PreserveSig]     void mt11();
		[PreserveSig]     void PolyCenter(int num,ref pt2D_t pts,
                                        ref int cnt, IntPtr vp);  
		[PreserveSig]     void Pixel(int x,int y,uint color);
		[PreserveSig]     void MoveTo(int x,int y);
		[PreserveSig]     void LineTo(int x,int y);
		[PreserveSig]     void polyLine(ref Point p, int cnt);  
		[PreserveSig]     void Ellipse(int x1, int y1, int x2, int y2);
		[PreserveSig]     void charOut(int x,int y,int c);
		/// <summary>
		/// LPStr converts the string to a null-terminated ANSI string in the system code page, so
		/// characters that page cannot hold do not survive. The W variants from charOutW onward use
		/// LPWStr and pass UTF-16 unchanged.
		/// </summary>
		[PreserveSig]     void TextOut(int x,int y,[In,
            MarshalAs(UnmanagedType.LPStr)]string txt);
		[PreserveSig]     void TextSz([In,
            MarshalAs(UnmanagedType.LPStr)]string s,ref tagSIZE sz);
		[PreserveSig]     void TextWH([In,
            MarshalAs(UnmanagedType.LPStr)]string s,
            ref int w, ref int h);
		[PreserveSig]     void Frame(int x1, int y1, int x2, int y2);
		[PreserveSig]     void Rectangle(int x1, int y1, int x2, int y2);
		[PreserveSig]     void FillRect(ref Rectangle r, Brush brush);
		/// <summary>
		/// FStyle's default of 400 is a C# optional parameter. The compiler writes 400 into each
		/// call that omits it, and native code always receives an explicit value.
		/// </summary>
		[PreserveSig]     void SetFont2(int size,int rot
                  , [In,MarshalAs(UnmanagedType.LPStr)]string name
                  ,int FStyle=400);                                    
		[PreserveSig]     void goPrinting(bool Direct, int newDPI,
               double newDPISCALE,bool flPixels);
		[PreserveSig]     bool isDirect();
		[PreserveSig]     int  TextWidth([In,
                 MarshalAs(UnmanagedType.LPStr)]string s);
		[PreserveSig]     int  TextHeight([In,
                 MarshalAs(UnmanagedType.LPStr)]string s);
		[PreserveSig]     void mt13();
		[PreserveSig]     void SetFont3(IntPtr font,int rot);
		[PreserveSig]     double ZoomDelta(double newDelta);
		[PreserveSig]     bool PolyCenter2(ref Point var);
		[PreserveSig]     void mt14();
		[PreserveSig]     void SetFont4(IntPtr font,double rot);
		[PreserveSig]     void Set_GLDEVICEMODE();
		[PreserveSig]     void Set_GLNORMALMODE();
		[PreserveSig]     void Activate();
		/// <summary>
		/// The default ec of 0 works the same way: callers that pass nothing send 0 across.
		/// </summary>
		[PreserveSig]     int  LastError(int ec=0);
		[PreserveSig]     void mt15();
		[PreserveSig]     void mt16();
		[PreserveSig]     void setTransparentBrush(int percentTrans);
		[PreserveSig]     void useGLBITMAP(Graphics _tgtDC);
        [PreserveSig]     void glClearBackground(uint rgb);
		[PreserveSig]     void mt17();
		[PreserveSig]     void mt18();
		[PreserveSig]     void mt19();
		[PreserveSig]     int  Pixels(int pixels);
		[PreserveSig]     void SetGLClipRgn(ref pt2D_t pts);
		[PreserveSig]     void DeActivate();
		[PreserveSig]     void vertex2D(double x, double y);
		[PreserveSig]     void vertex3D(double x, double y, double z);
		[PreserveSig]     double RotationToTrueNorth2(ref pt2D_t pt,
                IGeodesy pIGeo);  
		[PreserveSig]     bool useRasterPixels();
		/// <summary>
		/// The same slot both sends and receives. A selector byte goes with a ref double, and the
		/// native side reads or overwrites the value; MapCenter3D and MapRotation3D below use the
		/// same shape.
		/// </summary>
		[PreserveSig]     void gszScale(byte getorset,ref double value);
		[PreserveSig]     void SetFontHy(double size,int Rot,int weight,
                int style, 
                [In,MarshalAs(UnmanagedType.LPStr)]string Fontname);  
		[PreserveSig]     void RoundRect(int x1, int y1, int x2, 
                int y2, int ew, int eh);
		/// <summary>
		/// The other context is passed as a COM interface pointer, so the argument must be an
		/// object that implements IDC2.
		/// </summary>
		[PreserveSig]     void SynchronizeTransforms(IDC2 pIDC);
		[PreserveSig]     bool ShouldCancel();
		[PreserveSig]     void CancelDrawing(bool flshouldCancel);
		[PreserveSig]     void NotifyDrawProgress();
		[PreserveSig]     void SetNotifyProcedure(IntPtr cbDrawNotify);
		[PreserveSig]     void TextOutWorld(ref pt2D_t pt,
                [In,MarshalAs(UnmanagedType.LPStr)]string txt, bool flFit);
		[PreserveSig]     void MapCenter3D(byte getorset,ref pt3D_t _mc);
		[PreserveSig]     void MapRotation3D(byte getorset,ref pt3D_t xyzRot);
		[PreserveSig]     void glScrToWorld(ref Point dp, ref pt3D_t lp);
		[PreserveSig]     void glWorldtoScr(ref pt3D_t lp, ref Point dp);
		[PreserveSig]     void TextOut_Thin(int x,int y,
                [In,MarshalAs(UnmanagedType.LPStr)]string txt);
		[PreserveSig]     void FreeAllocation(IntPtr p);
		/// <summary>
		/// A C# array is passed as a pointer to its first element, and no length goes with it. The
		/// separate count is all the native side knows, so it must not exceed the array's length.
		/// </summary>
		[PreserveSig]     void lnClip2D(pt2D_t[] src,int cnt,IntPtr vp);  
		[PreserveSig]     void lnClip2DData(pt2D_t[] src,int cnt,
                IntPtr vp, IntPtr data);
		[PreserveSig]     void lnClip3D(pt3D_t[] src,int cnt,IntPtr vp);
		[PreserveSig]     void xx_lnClip57(IntPtr _sp,IntPtr vp,IntPtr data, 
                                           bool flRev=false);    
		/// <summary>
		/// Point is blittable, so Point arrays are pinned and passed in place during the call.
		/// Writes made by native code into them stay in the caller's array.
		/// </summary>
		[PreserveSig]     void Polygon2i(Point[] src,int cnt);
		[PreserveSig]     void PolyPolygon2i(int num,Point[] src,int[] cnts);
		/// <summary>
		/// The arrays travel as separate pointers with no shared length information, so every array
		/// must be allocated large enough before the call.
		/// </summary>
		[PreserveSig]     void Poly2Screen(int[]num,pt2D_t[]src,int[]srcCnt,
                           Point[] tgt,int[] tgtCnt);  
		[PreserveSig]     void Polygon2d(pt2D_t[] pts,int cnt);
		[PreserveSig]     void PolyPolygon2d(int _num, pt2D_t[] src, int[] srcCnt);   
		[PreserveSig]     void PolygonTrnsp(uint color,int trnsp,
                           pt2D_t[] pts,int cnt);
		[PreserveSig]     void PolyPolygonTrnsp(uint color,int trnsp,
                           int num, pt2D_t[] src, int[] srcCnt);
		[PreserveSig]     void PolygonFill(Brush brush_AND,Brush brush_OR,
                           pt2D_t[] pts,int cnt);    
		[PreserveSig]     void PolyPolygonFill(Brush brush_AND,Brush brush_OR,
                int num,pt2D_t[] src,int[] srcCnt);
		[PreserveSig]     void xx_gsXYPan(byte getorset,double[] x, double[] y);  
		/// <summary>
		/// src is copied by value, while dst is passed as a Point array. Native code can therefore
		/// write a screen point into dst[0], which is why a one-element array is enough here.
		/// </summary>
		[PreserveSig]     bool ptClip2d(pt2D_t src,Point[] dst);
		[PreserveSig]     bool ptClip3d(pt3D_t src,Point[] dst);  
		/// <summary>
		/// Same pattern for a segment: both end points go in by value, and each screen end point
		/// can come back through its own one-element array.
		/// </summary>
		[PreserveSig]     bool lnClip2dpt(pt2D_t src1,pt2D_t src2,
                                          Point[] dst1,Point[] dst2);
		[PreserveSig]     bool lnClip3dpt(pt3D_t src1,pt3D_t src2,
                                          Point[] dst1,Point[] dst2);
		[PreserveSig]     void charOutW(int x,int y,int c);
		[PreserveSig]     void TextOutW(int x,int y,
                [In,MarshalAs(UnmanagedType.LPWStr)]string txt);
		[PreserveSig]     void TextSzW([In,MarshalAs(UnmanagedType.LPWStr)]
                string s,ref tagSIZE sz);
		[PreserveSig]     void TextWHW([In,MarshalAs(UnmanagedType.LPWStr)]
                string s,ref int w, ref int h);
		[PreserveSig]     void SetFont2W(int size,int rot,
                [In,MarshalAs(UnmanagedType.LPWStr)]string name,
                int FStyle=400); 
		[PreserveSig]     int  TextWidthW([In,MarshalAs(UnmanagedType.LPWStr)]
                string s);
		[PreserveSig]     int  TextHeightW([In,MarshalAs(UnmanagedType.LPWStr)]
                string s);
		[PreserveSig]     void SetFontHyW(double size,int Rot,int weight,    
                int style,[In,MarshalAs(UnmanagedType.LPWStr)]string Fontname);
		[PreserveSig]     void TextOutWorldW(ref pt2D_t pt,
                [In,MarshalAs(UnmanagedType.LPWStr)]string txt, bool flFit);
		[PreserveSig]     void TextOut_ThinW(int x,int y,
                [In,MarshalAs(UnmanagedType.LPWStr)]string txt);
    }
}
