/*
 * Caches Texture2D images by name in TextureCtrl. Add loads an image from Resources under "Graph/"
 * the first time a name is used. Reload swaps a cached entry for another Resources image, and
 * ReloadEx swaps it for an image file read from disk. Sprite pairs a SpriteInfo with a texture,
 * child sprites positioned from it, input delegates and particle motion fields. SpriteInfo holds
 * the drawing and state properties, and SortByZoder orders SpriteInfo objects by Z.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// まずいことに、Loadされた画像はすべてここで管理されることになるらしい...
public class TextureCtrl{
    /// <summary>
    /// Keys are texture names and values are Texture2D objects, or null when Add found no resource.
    /// </summary>
    public Hashtable texlist = new Hashtable();	// Textureを管理する
    public TextureCtrl(){
    }

    // Textureを上書き
    public void Reload( string texname, string filename ){
        Debug.Log( "TextureCtrl Reload " + texname + " " + filename );
        // Only replaces a name already cached; unknown names are left alone and only logged. A
        // missing resource keeps the cached texture, as ReloadEx does for a missing file.
        if( texlist.ContainsKey( texname ) ){
            Texture2D tex = Resources.Load("Graph/" + filename, typeof(Texture2D) ) as Texture2D;
            if( tex == null ){ Debug.Log( "tex is null" ); return; }
            texlist.Remove( texname );
            texlist.Add( texname, tex );
            Debug.Log( "TextureCtrl Reload : " + filename + " " + tex.width + " " + tex.height );
        }else{
            Debug.Log( "tex is null" );
        }
    }
    /// <summary>
    /// Unlike Reload, filename is a path on disk. An unknown texname or a missing file leaves the
    /// cache untouched.
    /// </summary>
    public void ReloadEx( string texname, string filename, int w, int h ){
        Debug.Log( "TextureCtrl ReloadEx " + texname + " " + filename );
        if( texlist.ContainsKey( texname ) ){
            if( File.Exists( filename ) ){
                Debug.Log("ReloadEx 1");
                FileStream fs =  new FileStream( filename, FileMode.Open, FileAccess.Read );
                Debug.Log("ReloadEx 2");
                int size = (int)fs.Length;
                Debug.Log("ReloadEx 3");
                byte[] source = new byte[size];
                Debug.Log("ReloadEx 4");
                fs.Read( source, 0, size );
                fs.Close();
                Debug.Log("ReloadEx 5");
                // LoadImage replaces the texture's contents and size with the decoded image, so w
                // and h only set the size before loading.
                Texture2D tex = new Texture2D( w, h );
                tex.LoadImage( source );
                Debug.Log("ReloadEx 6");
                // The indexer replaces the existing entry in place.
                texlist[texname] = tex;
                Debug.Log("ReloadEx 7");
                Debug.Log( "TextureCtrl Reload : " + filename + " " + tex.width + " " + tex.height );
            }else{
                Debug.Log( "FILE is not EXISTs." );
            }
        }else{
            Debug.Log( "tex is null" );
        }
    }

    public Texture2D Add( string name ){
        // An empty name returns null and is not cached.
        if( name == string.Empty ) return null;
        if( texlist.ContainsKey( name ) ){
            return (Texture2D)texlist[ name ];
        }else{
            Texture2D tex = Resources.Load("Graph/" + name, typeof(Texture2D) ) as Texture2D;
            if( tex == null ){
                Debug.Log( "tex is null" );
            }
            // A missing resource is cached as null, so that a later Reload of the name can fill it.
            texlist.Add( name, tex );
            if( tex != null ) Debug.Log( "TextureCtrl Load : " + name + " " + tex.width + " " + tex.height );
        }
        // Returns the cached value, which is null when the resource was not found.
        return (Texture2D)texlist[ name ];
    }
}

// スプライトの要素用クラス
public class Sprite
{
    public SpriteInfo Info;
    public Texture2D Texture;
	public float LifeTime = 1.0f;
	public bool bDrag;
	public Vector3 DragPos;
	/// <summary>
	/// Sprites positioned relative to this one; updateChildPosition walks this list recursively.
	/// </summary>
	public ArrayList ChildList = new ArrayList();
	public bool getEnabled(){
		return Info.Enabled;
	}
	/// <summary>
	/// For buttons, this also resets ButtonStat to NORMAL or DISABLED, so enabling a button clears
	/// a DOWN or hover state.
	/// </summary>
	public void setEnabled( bool tf ){
		Info.Enabled = tf;
		if( Info.Type == eSpriteType.ST_BUTTON ){
			if( tf ){
				Info.ButtonStat = eButtonState.NORMAL;
			}else{
				Info.ButtonStat = eButtonState.DISABLED;
			}
		}
	}
	public delegate bool _OnButtonDown( object obj );
	public _OnButtonDown OnLButtonDown;
	public _OnButtonDown OnRButtonDown;
	
	public delegate bool _OnButtonUp( object obj );
	public _OnButtonUp OnLButtonUp;
	public _OnButtonUp OnRButtonUp;
	
	public delegate bool _OnClick(object obj);
	public _OnClick OnLClick;
	
	public _OnClick OnRClick;
	
	public delegate bool _OnMouseHover(object obj);
	public _OnMouseHover OnMouseHover;
	
	public delegate bool _OnMouseOut(object obj);
	public _OnMouseOut OnMouseOut;
	
	public delegate bool _OnMouseMove(object obj);
	public _OnMouseMove OnMouseMove;
	
	/// <summary>
	/// Turns the sprite into a moving particle: it stores the start time and lifetime and picks a
	/// direction rotated around Y by a whole angle from 0 to 359. For example, at 90 degrees, vec
	/// is (0, 0, -100).
	/// </summary>
	public void setParticle(int _dx, int _dy, float life){
		// 自動で移動するようにする
		bAutoMove = true;
		DerivedTime = Time.time;
		LifeTime = life;
		vec = Quaternion.Euler(0F, (float)UnityEngine.Random.Range(0, 360), 0F ) * Vector3.right * 100f;
		Debug.Log( "vec =" + vec );
		bVanish = true;
		dx = _dx;
		dy = _dy;
	}
	
	/// <summary>
	/// Stores the parent's absolute origin in rx and ry, then passes this sprite's absolute
	/// position on to its children. For example, with rx 0 and X 100, a child gets 100; if that
	/// child's X is 20, its own children get 120.
	/// </summary>
	public void updateChildPosition( int _x, int _y ){
		Info.rx = _x;
		Info.ry = _y;
		foreach( Sprite spr in ChildList ){
			spr.updateChildPosition( Info.rx + Info.X, Info.ry + Info.Y );
		}
	}
	
	/// <summary>
	/// Keeps this sprite's own rx and ry and refreshes only its children, for use after changing X
	/// or Y.
	/// </summary>
	public void updateChildPosition(){
		foreach( Sprite spr in ChildList ){
			spr.updateChildPosition( Info.rx + Info.X, Info.ry + Info.Y );
		}
	}

	
	// Animation用の変数たち
	public float _animetime;
	
	public bool bAutoMove;
	public int dx;
	public int dy;
	public Vector3 vec;
	public float DerivedTime;
	public bool bVanish;

    // 可視であり、有効であるか
	public bool isActive(){
		// A sprite counts as active only when it is both Enabled and Visible.
		return Info.Enabled && Info.Visible;
	}
	
	public delegate void trig(object obj);
	public trig OnBlinked;
}

public class SpriteInfo
{
    public string Name;		// Spriteの名前
    public string File;		// Spriteが入っているファイル名
    public string Text;
    public eSpriteType Type;	// Spriteのタイプ - GMで定義されたenum
    public int X, Y, Z;		// Spriteの位置と奥行き位置
    public int U, V, UW, VH;	// Spriteの画像上の位置と大きさ
    public int Width, Height;	// Spriteの表示上の大きさ x = UWであり、y = VHでなければならない
    public int Col;			// Spriteが画像上で持つコマの数
    public int CellWidth, CellHeight;	// Spriteが画像で持つ各コマの大きさ（当たり判定含む）
    public int Cell;			// Spriteが持ってるコマの数(Col * Row) 親がLineとかだと、子を親の次もしくは前のアドレスから独立して管理できるように
    public float Alpha,		// Spriteのαチャンネルとしての透明度 0完全に透明　1完全に不透明
        Red, Green, Blue;	// Spriteの色の強さ　初期値１で低くして色を制限できるがあまり使わないかも
    public float Affiliation; // Spriteの（相対的な）帰属　0が最も深い（手前の）PARTICLEの範囲内では相対的なZとして機能する
    public bool Enabled;		// 有効であるかどうか　地味に判定で機能する
    public bool Visible;		// 可視であるかどうか
    public bool PixelCheck;	// 画像内の、左上（緑）を透過色として判断するかどうか
    public bool thruInput;
    public bool Toggled;		// Toggle可能ボタン用に保持
    public bool AlphaBlending;	// αブレンディングを行うパーティクルか
    public bool Blinking;		// 点滅中か
    public bool Blinked;		// OnBlinked用トリガー
    public string Parent;		// 親はOne only.
    public int rx;			// 親Spriteからの 相対ポジション x
    public int ry;			// 親Spriteからの 相対ポジション y
    public float blinkSpan;		// blink 用 var
    public int AnimPos;		// Animation用 現在位置
    public int AnimCount;		// Animation用 フレーム数
    public float AnimSpeed;	// Animation用 フレーム速度
    public bool AnimLooped;	// Animation用 ループアニメか否か ワンショットの場合は、画像を表示しなくなる
    public eButtonState ButtonStat; 	// ボタン操作用 ボタンの状態
    public float Speed;
    public eFONTSIZE FontHeight;	// Mesh.Textの大きさ
    public float m_starttime;	// outline用
    public int m_nowCount;	// Mesh.Textの位置
    public eFontEffect FontEffect;

    public SpriteInfo()
    {
        // Clear does not reset Z, Enabled, Speed, FontHeight, FontEffect, blinkSpan, Blinked,
        // m_starttime or m_nowCount. A new instance has them at their type defaults, and a reused
        // one keeps its old values.
        Clear();	// 初期化
    }
    // 中身をクリアする
    public void Clear()
    {
        Name = string.Empty;
        Text = string.Empty;
        File = string.Empty;
        Parent = string.Empty;
        Type = eSpriteType.ST_PLANE;
        X = 0;
        Y = 0;
        U = 0;
        V = 0;
        UW = 0;
        VH = 0;
        Width = 0;
        Height = 0;
        Col = 1;
        Cell = 0;
        CellWidth = 0;
        CellHeight = 0;
        Alpha = 1F;
        Red = 1F;
        Green = 1F;
        Blue = 1F;
        AlphaBlending = false;
        Blinking = false;
        Visible = false;
        PixelCheck = false;
        thruInput = false;
        rx = 0;
        ry = 0;
        AnimCount = 0;
        AnimLooped = false;
        AnimPos = 0;
        AnimSpeed = 0F;
        Affiliation = 0F;
        ButtonStat = eButtonState.NORMAL;
        Toggled = false;
    }
    // 中身を写した別のSpriteInfo
    public SpriteInfo Clone()
    {
        // Every field is a value type or a string, so the copy changes independently of the
        // original.
        return (SpriteInfo)MemberwiseClone();
    }
}

// Messageの実装用。以下の文字1文字1文字とColorの配列で構成される。
public class MessageText
{
	/// <summary>
	/// One message character with its attribute byte and colour.
	/// </summary>
	public byte attr;
	public string letter = string.Empty;
	public Color color = Color.white;
}

// Sort compare version
public class SortByZoder : IComparer
{ 
	/// <summary>
	/// Static, so every comparer instance shares these two fields, which are overwritten on each
	/// Compare.
	/// </summary>
	private static SpriteInfo si1;
	private static SpriteInfo si2;
int IComparer.Compare( System.Object a, System.Object b)
{
    si1 = (SpriteInfo)a;
    si2 = (SpriteInfo)b;

    // Sorts ascending by Z: Z 3 against Z 10 gives -7, so the lower Z comes first.
    return ( si1.Z - si2.Z );
}
} 
