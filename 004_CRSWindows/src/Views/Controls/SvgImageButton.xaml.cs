/*
 * A WPF button whose content is an SVG drawn with SkiaSharp. SvgImageResource names a string in
 * the SvgImages resources, and UpdateSvg reads it, swaps fill colours, parses it into an SKSvg and
 * SKPicture kept in fields, and puts a new SKElement into Content. Setting SvgImageColor records
 * that colour in the colors set and rebuilds the image. The SKElement's paint handler then scales
 * the cached picture to fit its surface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.WPF;
using com.fennozo.CRS.Windows.Images;

namespace com.fennozo.CRS.Windows.Views.Controls;

public partial class SvgImageButton : Button
{ 
	#region SvgImageResource
	public static readonly DependencyProperty SvgImageResourceProperty =
		DependencyProperty.Register(nameof(SvgImageResource),
			typeof(string),
			typeof(SvgImageButton), new FrameworkPropertyMetadata(null, SvgImageResourcePropertyChangedCallback));
	
	private static void SvgImageResourcePropertyChangedCallback(
		DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs eventArgs
	) {
		var svgImageBtn = (SvgImageButton)dependencyObject;

		var changedValue = eventArgs.NewValue as string;

		svgImageBtn.SvgImageResource = changedValue;

		svgImageBtn.UpdateSvg();
	}

	public string? SvgImageResource
	{
		get => (string?)GetValue(SvgImageResourceProperty);
		set => SetValue(SvgImageResourceProperty, value);
	}
	#endregion

	#region SvgImageColor
	public static readonly DependencyProperty SvgImageColorProperty =
	    DependencyProperty.Register(nameof(SvgImageColor),
		    typeof(Color?),
		    typeof(SvgImageButton), new FrameworkPropertyMetadata(null, SvgImageColorPropertyChangedCallback));

	private static void SvgImageColorPropertyChangedCallback(
		DependencyObject dependencyObject,
		DependencyPropertyChangedEventArgs eventArgs
	) {
		SvgImageButton svgImageBtn = (SvgImageButton)dependencyObject;

		var changedValue = (Color?)eventArgs.NewValue;

		svgImageBtn.SvgImageColor = changedValue;
		
		// if there is no default image, return
		if (svgImageBtn.SvgImageColor is not null && svgImageBtn.SvgImageResource is null)
		{
			return;
		}
		
		// Each colour ever set stays in colors, so fills in the resource SVG that match an earlier
		// chosen colour are recoloured too.
		if (changedValue is not null)
			svgImageBtn.AddColor(changedValue.Value);
		
		svgImageBtn.UpdateSvg();
	}
	#endregion

	public Color? SvgImageColor
	{
		get => (Color?)GetValue(SvgImageColorProperty);
		set => SetValue(SvgImageColorProperty, value);
	}

    /// <summary>
    /// Fill colours that UpdateSvg replaces with SvgImageColor; it starts with pure red, #FF0000.
    /// </summary>
    private readonly HashSet<Color> colors = new ()
    {
        Color.FromRgb(0xFF, 0x00, 0x0)
    };

    public void AddColor(Color color)
    {
        colors.Add(color);
    }

	private SKSvg? svg;
	private SKPicture? picture;
	private SKElement? currentSkElement;

	public SvgImageButton()
	{
		InitializeComponent();
	}

	public void UpdateSvg()
	{
		// Throws ArgumentException when SvgImageResource is null or names no string in SvgImages.
		if (SvgImageResource is not null && SvgImages.ResourceManager.GetString(SvgImageResource) is string svgString)
		{
			string svgWithColor = svgString;
			// Replace color in svg. Default colors that need to be replaced will be kept in _colors set.
			if (SvgImageColor is not null)
			{
				// Each colour in colors becomes a pair fill="#RRGGBB" → fill="<SvgImageColor
				// hex>", applied in turn with case-insensitive Replace; with colors {red} and
				// SvgImageColor blue, fill="#ff0000" becomes fill="#0000FF". Only literal fill
				// attributes match.
				svgWithColor = colors.Select(ToHexColor)
								  .ToDictionary(
									  hexColor => $"fill=\"{hexColor}\"",
								      _        => $"fill=\"{ToHexColor(SvgImageColor.Value)}\"")
								  ?.Aggregate(svgString, (acc, curr) => acc.Replace(curr.Key, curr.Value, StringComparison.InvariantCultureIgnoreCase))
				  ?? svgString;
			}
			
			if (svgWithColor is not null)
			{
				(svg, picture) = GetSvgAndPicture(svgWithColor);
				Content = CreateSvgElement();
			}

			return;
		}

		throw new ArgumentException($"Type mismatch. Must be a name of {typeof(SvgImages).AssemblyQualifiedName}", nameof(SvgImageButton));
	}

	private void SKElement_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
	{
		if (svg is null || picture is null || sender is not SKElement)
		{
			return;
		}

		SKCanvas canvas = e.Surface.Canvas;

		// Example: for a 40x100 surface and a 20x20 SVG, AspectFit gives a 40x40 rect with Top 30,
		// so the scale is 2 and the translation is 15. Because the translation follows the scale,
		// it moves the picture 30 pixels, centring it vertically.
		SKRectI resizeWithRespectToCentre = e.Info.Rect.AspectFit(svg.CanvasSize.ToSizeI());

		canvas.Scale(resizeWithRespectToCentre.Width / svg.CanvasSize.Width);
		canvas.Translate(0.0f, resizeWithRespectToCentre.Top / 2);
		canvas.DrawPicture(picture);
	}


	/// <summary>
	/// Load an SKSvg and SKPicture from a string.
	/// </summary>
	/// <param name="svgString">A data string containing SVG data.</param>
	/// <returns>SKSvg and the SKPicture loaded by it.</returns>
	public static (SKSvg, SKPicture) GetSvgAndPicture(string svgString)
	{
		SKSvg svg = new SKSvg();

		SKPicture picture = svg.Load(XmlReader.Create(new StringReader(svgString)));

		return (svg, picture);
	}

	private SKElement CreateSvgElement()
	{
		if (currentSkElement is not null)
		{
			currentSkElement.PaintSurface -= SKElement_PaintSurface;
		}
		
		// The element copies this button's Width and Height at creation; later size changes are
		// not carried over.
		SKElement skElement = new SKElement
		{
			Width = this.Width,
			Height = this.Height,
		};

		skElement.PaintSurface += SKElement_PaintSurface;

		return skElement;
	}

	static string ToHexColor(Color color)
	{
		// Alpha is dropped and the hex is upper case, so red gives #FF0000.
		return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
	}
}
