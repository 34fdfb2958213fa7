/*
 * A slider control built from a background sprite and a draggable knob sprite. RegistSpr takes the
 * control rectangle from the background and hooks the knob's mouse callbacks, and Init turns that
 * rectangle into the knob's travel range. While the knob is dragged, its position is clamped to
 * that range and DoUpdate turns the position into an integer value. The knob then snaps back to
 * that value's position. setSpr must be called before RegistSpr, and both sprites must be
 * registered before Init.
 */
using UnityEngine;
using System.Xml.XPath;

public class CtrlSlider : Ctrl
{
	public	int				min;
	public	int				max;
	public	int				value;
	public	eSlider 		Dir;
	
	/// <summary>
	/// Travel limits of the knob along the Dir axis, in the same coordinates as Left or Top; both
	/// stay 0 until Init runs.
	/// </summary>
	private	int				minPos;
	private	int				maxPos;
	
	public	int				SliderWidth;
	public	int				SliderHeight;
	public	Sprite			Slider;
	
	/// <summary>
	/// True from a press on the knob until the button is released.
	/// </summary>
	private	bool			bDrag;
	
	
	public	CtrlSlider()
		:	base()
	{
		min				= 0;
		max				= 10;
		value			= 5;
		Dir				= eSlider.Horizontal;
		minPos			= 0;
		maxPos			= 0;
		bDrag			= false;
	}
	/// <summary>
	/// Reads spr[sname] as a Sprite, so setSpr must come first; usages other than BG and Slider are
	/// only recorded in parts.
	/// </summary>
	public override	void		RegistSpr( string sname, eCtrl usage )
	{
		base.RegistSpr( sname, usage );
		
		Debug.Log( "RegistSpr " + sname );
		switch( usage ){
			case	eCtrl.BG:
				// The background sprite's rectangle becomes the control's rectangle, which Init
				// uses for the travel range.
				Left	= ((Sprite)spr[sname]).Info.X;
				Top		= ((Sprite)spr[sname]).Info.Y;
				Width	= ((Sprite)spr[sname]).Info.Width;
				Height	= ((Sprite)spr[sname]).Info.Height;
				
				break;
			case	eCtrl.Slider:
				SliderWidth		= ((Sprite)spr[sname]).Info.Width;
				SliderHeight	= ((Sprite)spr[sname]).Info.Height;
				// The knob's size shortens the travel range so that the knob stays inside the
				// background.
				Slider			= (Sprite)spr[sname];
				
				Debug.Log( "RegistSlider " + sname );
				((Sprite)spr[sname]).OnLButtonDown	= new Sprite._OnButtonDown( SliderOnButtonDown );
				((Sprite)spr[sname]).OnLButtonUp	= new Sprite._OnButtonUp( SliderOnButtonUp	);
				((Sprite)spr[sname]).OnMouseMove	= new Sprite._OnMouseMove( SliderOnMouseMove );
				
				break;
		}
		
	}

	public		bool		SliderOnButtonDown( object obj )
	{
		Debug.Log( "SliderOnButtonDown " + Slider.Info.Name );
		bDrag = true;
		return( true );
	}

	public		bool		SliderOnButtonUp( object obj )
	{
		bDrag = false;
		return( true );
	}

	public		bool		SliderOnMouseMove( object obj )
	{
		// The drag also ends whenever the left button is not held, even if no button-up event
		// reached the knob.
		if( ! Input.GetMouseButton( 0 ) )	bDrag = false;
		if( bDrag ){
			Vector3	p = (Vector3)obj;
			float x = p.x - Slider.Info.rx;
			float y = p.y - Slider.Info.ry;
			if( Dir == eSlider.Horizontal ){
				// A position past an end is clamped to it, and the value follows the knob there too.
				if( x <= minPos  )	Slider.Info.X = minPos;
				else if( maxPos < x ) Slider.Info.X = maxPos;
				else	Slider.Info.X = (int)x;
			}else{
				if( y <= minPos )	Slider.Info.Y = minPos;
				else if( maxPos < y ) Slider.Info.Y = maxPos;
				else 	Slider.Info.Y = (int)y;
			}
			// Turns the clamped position into a value, then moves the knob to that value's exact
			// position.
			DoUpdate();
		}
		return( true );
	}
	
	public void	Init()
	{
		if( Dir == eSlider.Horizontal ){
			minPos = Left;
			// Example: Left 100, Width 200 and SliderWidth 20 give minPos 100 and maxPos 280.
			maxPos = Left + Width - SliderWidth;
		} else {
			minPos = Top;
			maxPos = Top + Height - SliderHeight;
		}
		UpdateSlider();
	}
	
	public void	setValue( int v )
	{
		value = v;
		// The value is neither clamped to min..max nor reported through OnChange.
		UpdateSlider();
	}
	public void	UpdateSlider()
	{
		if( Dir == eSlider.Horizontal ){
			// The min != max check avoids a division by zero. Example with the range above: value
			// 5 out of 0..10 puts X at 100 + 180*5/10 = 190.
			if( min != max )
				Slider.Info.X = (int)((float)Left  + (float)((maxPos - minPos) * (value - min)) / (float)(max - min));
		}else{
			if( min != max )
				Slider.Info.Y = (int)((float)Top + (float)((maxPos - minPos) * (value - min)) / (float)(max - min));
		}
	}
	public void	UpdateValue()
	{
		int v = value;
		if( Dir == eSlider.Horizontal ){
			// Example: X 235 gives (135/180)*10 = 7.5, which truncates to 7. UpdateSlider then
			// moves the knob to 226, so the knob moves in whole steps.
			if( minPos != maxPos )
				value = (int)((float)(Slider.Info.X - minPos) / (float)(maxPos - minPos) * (float)(max - min)) + min;
		}else{
			if( minPos != maxPos )
				value = (int)((float)(Slider.Info.Y - minPos) / (float)(maxPos - minPos) * (float)(max - min)) + min;
		}
		// OnChange fires only when the integer value actually changes.
		if( v != value && OnChange != null ) OnChange( null );
	}

	public override	void	DoUpdate()
	{
		// The value is derived from the dragged position first, so the snapped position reflects
		// the new value.
		UpdateValue();
		UpdateSlider();
	}
}
