using System;
using System.Collections.Generic;

namespace TalteVan.Framework.UI.Charting.Drawing
{
    /// <summary>
    /// Draw graphics using a palette of specific colors. Drawing a single pixel of a certain color
    /// 'adds' the layer of the graphic being drawn, meaning if the color of the pixel already in
    /// the canvas is above color, by blending the layer of the color to be drawn, the pixel is
    /// unchanged.
    /// For example: color A = 000102 and color  B = 010203. When color B is blended into color A, the new color
    /// is 010305. When color A is blended into color B, the new color is still 010305.
    /// </summary>
    public interface IGraphicRenderer : IDisposable
    {
        /// <summary>
        /// Canvas size in pixels.
        /// </summary>
        int Width { get; }
        int Height { get; }

        /// <summary>
        /// Fills the whole canvas with one color, replacing what was drawn before.
        /// </summary>
        void ClearCanvas(uint color);

        /// <summary>
        /// The int and float overloads draw the same shape; use the float ones for sub-pixel
        /// positions.
        /// </summary>
        void DrawLine(uint color, float width, bool isDashed,
            int x1, int y1, int x2, int y2);

        void DrawLine(uint color, float width, bool isDashed,
            float x1, float y1, float x2, float y2);

        /// <summary>
        /// Edges are given as left, top, right and bottom, not as a width and height.
        /// </summary>
        void DrawRectangle(uint color, float width, bool isDashed,
            int left, int top, int right, int bottom);

        void DrawRectangle(uint color, float width, bool isDashed,
            float left, float top, float right, float bottom);

        void DrawCircle(uint color, float width,
            float x, float y, float radius);

        void FillRectangle(uint color,
            int left, int top, int right, int bottom);

        void FillRectangle(uint color,
            float left, float top, float right, float bottom);

        void FillCircle(uint color,
            float x, float y, float radius);

        void FillAndOutlineRectangle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed,
            int left, int top, int right, int bottom);

        void FillAndOutlineRectangle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed,
            float left, float top, float right, float bottom);

        void FillAndOutlineCircle(uint fillColor, uint outlineColor, float outlineWidth, bool outlineIsDashed,
            float x, float y, float radius);

        void DrawPolyline(uint color, float width, bool isDashed, IList<FloatPoint> points);
        /// <summary>
        /// Draws the river-bottom outline through the points and fills the area with the fill
        /// color.
        /// </summary>
        void DrawBottom(uint outlineColor, float outlineWidth, uint fillColor, IList<FloatPoint> points);

        /// <summary>
        /// Measures text at the same size and weight as DrawText, so labels can be placed before
        /// drawing.
        /// </summary>
        float MeasureTextWidth(string text, float size, bool isBold = false);

        /// <summary>
        /// Draw Text
        /// The y input is always relative to the Normal Horizontal display.  It will get adjusted for
        /// vertical display settings in the function
        /// </summary>
        void DrawText(string text, float size, bool isBold, uint color,
            float x, float y, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, bool isVertical = false);
    }

    /// <summary>
    /// Anchors text by its top, center or bottom at the given y.
    /// </summary>
    public enum VerticalAlignment { Top, Center, Bottom }
    public enum HorizontalAlignment { Left, Center, Right }
}
