/*
 * Base class for GUI controls: it holds a bounding rectangle, enabled and visible flags, a sprite
 * table, a sprite manager reference, a map from sprite name to usage, and an OnChange callback.
 * Every input and lifecycle hook is an empty virtual, so a subclass overrides only the events it
 * handles.
 */
using UnityEngine;
using System.Collections;
using System.Xml.XPath;

public class Ctrl
{
    public int			Left;
    public int			Top;
    public int			Width;
    public int			Height;

    protected Hashtable	spr;
    protected GUISpriteManager	SM;

    /// <summary>
    /// Maps each registered sprite name to its eCtrl usage; registering the same name again
    /// replaces the earlier usage.
    /// </summary>
    public	Hashtable	parts = new Hashtable();
    public	bool		Enabled;
    public	bool		Visible;
    /// <summary>
    /// Subclasses call this when their state changes; CtrlSlider passes null as the argument.
    /// </summary>
    public	_OnChange	OnChange;

    public delegate void _OnChange( object obj );

    public				Ctrl()
    {
        Enabled = true;
        Visible = true;
    }
    // //////////////////////////
    public	bool		isActive()
    {
        // Both flags must be true, so hiding a control also makes it inactive.
        return( Enabled && Visible );
    }
    // //////////////////////////
    public	void		setSpr( Hashtable s )
    {
        spr = s;
    }
    public	void		setSM( GUISpriteManager sm )
    {
        SM = sm;
    }
    // //////////////////////////
    public virtual void	RegistSpr( string sname, eCtrl usage )
    {
        // The indexer overwrites a duplicate key instead of throwing as Hashtable.Add would.
        parts[sname] = usage;
    }
    // //////////////////////////
    public virtual void	DoUpdate()
    {
    }
    public virtual void	OnFade()
    {
    }
    public virtual void	OnStart()
    {
    }
    public virtual void	OnUpdate()
    {
    }
    // //////////////////////////
    // //////////////////////////
    public virtual	void	OnLButtonDown( object obj )
    {
    }
  public virtual	void	OnLButtonUp( object obj )
    {
    }
    public virtual	void	OnRButtonDown( object obj )
    {
    }
    public virtual	void	OnRButtonUp( object obj )
    {
    }
    public virtual	void	OnLClick( object obj )
    {
    }
    public virtual	void	OnRClick( object obj )
    {
    }
    public virtual	void	OnDrag( object obj )
    {
    }
    public virtual	void	OnDrop( object obj )
    {
    }
    public virtual	void	OnWheelUp( object obj )
    {
    }
    public virtual	void	OnWheelDown( object obj )
    {
    }
    public virtual	void	OnTouch( object obj )
    {
    }
}
