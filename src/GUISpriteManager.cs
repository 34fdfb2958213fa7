/*
 * Keeps sprites in two collections, a table keyed by name and a list sorted by zero-padded depth
 * plus name, and draws them with Unity's immediate-mode GUI each time DoGUI runs. CreateSprite and
 * DuplicateSprite add to both collections. DoGUI walks the sorted list from lowest key to highest,
 * advancing auto-move and frame animation and drawing planes, button cells or markup text scaled
 * by rateW and rateH. GetTopSprite walks the same list backwards, so the sprite drawn last wins a
 * hit test. The delete methods remove entries from both collections.
 */
using UnityEngine;
using System.Collections;

public class GUISpriteManager
{
	public float		rateW		;
	public float		rateH		;
	public float		alpha		;
	public Texture2D	samp		;
	public Font[]		font		;
	public string		DebugLine	;
	public Hashtable	spr			= new Hashtable();
	public SortedList	sprOrder	= new SortedList();
	public TextureCtrl	texCtrl		= new TextureCtrl();

	public						GUISpriteManager()
	{
		alpha = 1.0f;
	}

	/// <summary>
	/// Z comes first as six digits, so Z 12 and name "btn" give "000012btn". The delete methods
	/// rebuild this key to find an entry, so they rely on Z and Name matching the values at
	/// creation.
	/// </summary>
	public string				MakeSprOrderName( Sprite s )
	{
		return s.Info.Z.ToString( "000000" ) + s.Info.Name;
	}

	/// <summary>
	/// A sprite with an existing name or key replaces the earlier entry. The return value is -1 in
	/// every case.
	/// </summary>
	public int					CreateSprite( Sprite si )
	{
		spr[ si.Info.Name ] = si;
		string orderName = MakeSprOrderName( si );
		sprOrder[ orderName ] = si;
		return -1;
	}

	/// <summary>
	/// The copy gets its own Info from Clone but shares the same Texture reference.
	/// </summary>
	public Sprite				DuplicateSprite( Sprite si, string newName )
	{
		Sprite dup = new Sprite();
		dup.Info = si.Info.Clone();
		dup.Texture = si.Texture;
		dup.Info.Name = newName;
		CreateSprite( dup );
		return dup;
	}

	public void					DoGUI()
	{
		foreach ( Sprite s in sprOrder.Values )
		{
			if ( !s.Info.Visible )
			{
				continue;
			}

			// 自動移動
			if ( s.bAutoMove )
			{
				// The move stops only on an exact match with the target. A sprite with bVanish set
				// is then hidden.
				if ( s.Info.X == s.dx && s.Info.Y == s.dy )
				{
					s.bAutoMove = false;
					if ( s.bVanish )
					{
						s.Info.Visible = false;
					}
				}
				else
				{
					// rate is the fraction of LifeTime that has passed. With vec z 10, 100 left to
					// go and rate 0.25, the step is 0.75×10 + 0.25×100 = 32.5, and the cast to int
					// truncates it to 32. From rate 1 the sprite snaps to the target.
					float rate = ( Time.time - s.DerivedTime ) / s.LifeTime;
					if ( rate < 1.0f )
					{
						Vector3 target = new Vector3( (float)( s.dx - s.Info.X ), 0.0f, (float)( s.dy - s.Info.Y ) );
						Vector3 move = s.vec * ( 1.0f - rate ) + target * rate;
						s.Info.X += (int)move.x;
						s.Info.Y += (int)move.z;
					}
					else
					{
						s.Info.X = s.dx;
						s.Info.Y = s.dy;
					}
				}
			}

			int x = s.Info.rx + s.Info.X;
			int y = s.Info.ry + s.Info.Y;
			Color col;

			switch ( s.Info.Type )
			{
			case eSpriteType.ST_PLANE:
				// The group clips drawing to the sprite's box. The texture is offset negatively so
				// that only the chosen cell shows.
				GUI.BeginGroup( new Rect( x * rateW, y * rateH, s.Info.Width * rateW, s.Info.Height * rateH ) );
				col = new Color( s.Info.Red, s.Info.Green, s.Info.Blue, s.Info.Alpha * alpha );
				GUI.color = col;
				// The cell index plus the animation frame picks the column by modulo Col and the row
				// by division by Col. For example, with Col 4 and cell 5, that is column 1, row 1.
				GUI.DrawTexture( new Rect( -( s.Info.U + ( s.Info.Cell + s.Info.AnimPos ) % s.Info.Col * s.Info.CellWidth ) * rateW,
										   -( s.Info.V + ( s.Info.Cell + s.Info.AnimPos ) / s.Info.Col * s.Info.CellHeight ) * rateH,
										   s.Info.UW * rateW, s.Info.VH * rateH ), s.Texture );
				GUI.EndGroup();

				// アニメーション
				float now = Time.time;
				// The frame advances at most one step per call, once AnimSpeed seconds have
				// passed. A non-looping animation hides the sprite after its last frame.
				if ( s.Info.AnimCount > 0 && now - s._animetime > s.Info.AnimSpeed )
				{
					s._animetime = now;
					if ( s.Info.AnimPos < s.Info.AnimCount - 1 )
					{
						s.Info.AnimPos++;
					}
					else if ( s.Info.AnimLooped )
					{
						s.Info.AnimPos = 0;
					}
					else
					{
						s.Info.AnimCount = 0;
						s.Info.Visible = false;
					}
				}
				break;

			case eSpriteType.ST_BUTTON:
				// ButtonStat picks the cell with the same column and row math, counted from U and
				// V without Cell.
				int stat = (int)s.Info.ButtonStat;
				GUI.BeginGroup( new Rect( x * rateW, y * rateH, s.Info.Width * rateW, s.Info.Height * rateH ) );
				col = new Color( s.Info.Red, s.Info.Green, s.Info.Blue, s.Info.Alpha * alpha );
				GUI.color = col;
				GUI.DrawTexture( new Rect( -( s.Info.U + stat % s.Info.Col * s.Info.CellWidth ) * rateW,
										   -( s.Info.V + stat / s.Info.Col * s.Info.CellHeight ) * rateH,
										   s.Info.UW * rateW, s.Info.VH * rateH ), s.Texture );
				GUI.EndGroup();
				break;

			case eSpriteType.ST_TEXT:
				GUILayout.BeginArea( new Rect( x * rateW, y * rateH, s.Info.Width * rateW, s.Info.Height * rateH ) );
				// TextDraw draws inside its constructor, and the instance is not kept.
				new TextDraw( s.Info.Text, font, s.Info.FontHeight, s.Info.Red, s.Info.Green, s.Info.Blue, s.Info.Alpha * alpha );
				GUILayout.EndArea();
				break;

			default:
				break;
			}
		}

		if ( Application.isEditor )
		{
			GUI.Box( new Rect( 0.0f, 0.0f, (float)Screen.width, 40.0f ), DebugLine );
		}
	}

	public Sprite				GetTopSprite( Vector3 pos )
	{
		Sprite top = null;

		// The last index holds the highest key, which is the sprite drawn on top.
		for ( int i = sprOrder.Count - 1; i >= 0; i-- )
		{
			Sprite s = (Sprite)sprOrder.GetByIndex( i );
			if ( !s.Info.Enabled || !s.Info.Visible || s.Info.thruInput )
			{
				continue;
			}

			float px = pos.x / rateW;
			float py = pos.y / rateH;
			if ( s.Info.rx + s.Info.X <= px && px < s.Info.rx + s.Info.X + s.Info.Width &&
				 s.Info.ry + s.Info.Y <= py && py < s.Info.ry + s.Info.Y + s.Info.Height )
			{
				if ( s.Info.PixelCheck )
				{
					// The pixel tested is the one drawn there: the source offset and the cell are
					// added as DoGUI adds them, and the texture's rows count from the bottom.
					int cell = s.Info.Type == eSpriteType.ST_BUTTON ? (int)s.Info.ButtonStat : s.Info.Cell + s.Info.AnimPos;
					int tx = (int)px - ( s.Info.rx + s.Info.X ) + s.Info.U + cell % s.Info.Col * s.Info.CellWidth;
					int ty = (int)py - ( s.Info.ry + s.Info.Y ) + s.Info.V + cell / s.Info.Col * s.Info.CellHeight;
					// A pixel with alpha below 1 counts as transparent, so the search goes on to
					// the sprites beneath.
					if ( s.Texture.GetPixel( tx, s.Texture.height - 1 - ty ).a < 1.0f )
					{
						continue;
					}
				}
				top = s;
				break;
			}
		}
		return top;
	}

	public void					DeleteByUID( float id )
	{
		// The keys are gathered first because a collection cannot be changed while it is being
		// enumerated.
		ArrayList keys = new ArrayList();

		foreach ( Sprite s in spr.Values )
		{
			if ( s.Info.Affiliation == id )
			{
				keys.Add( s.Info.Name );
			}
		}
		foreach ( string key in keys )
		{
			spr.Remove( key );
		}

		keys.Clear();

		foreach ( Sprite s in sprOrder.Values )
		{
			if ( s.Info.Affiliation == id )
			{
				keys.Add( MakeSprOrderName( s ) );
			}
		}
		foreach ( string key in keys )
		{
			sprOrder.Remove( key );
		}
	}

	public void					DeleteSprite( string sname )
	{
		foreach ( Sprite s in spr.Values )
		{
			if ( s.Info.Name == sname )
			{
				// Breaking right after Remove ends the enumeration before the changed collection
				// is read again, so only the first match is removed.
				spr.Remove( s.Info.Name );
				break;
			}
		}
		foreach ( Sprite s in sprOrder.Values )
		{
			if ( s.Info.Name == sname )
			{
				sprOrder.Remove( MakeSprOrderName( s ) );
				break;
			}
		}
	}

	public void					resetDrag()
	{
		foreach ( Sprite s in sprOrder.Values )
		{
			s.bDrag = false;
		}
	}
};
