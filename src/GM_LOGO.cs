/*
 * Runs the startup sequence as a state machine advanced each frame: wait for the logo movie to
 * finish, fade a warning image in over one second, hold it for just over a second, fade it out,
 * play the opening movie, then switch to the title menu. timer holds the time each timed step
 * began, and only the opening movie can be skipped, by holding the left mouse button.
 */
using UnityEngine;
public class GM_LOGO : GameMode {
	private eLOGO_STEP	step;
	private float		timer;
	private MovieTexture movTexture;
	public GM_LOGO() { }
	public override void OnStart() {
		step = eLOGO_STEP.lsDISP_LOGO;
		timer = Time.time;
		getSpr("LOGO").Info.Visible = false;
		movTexture = (MovieTexture)Resources.Load("Movie/sw_logo");
		if (movTexture == null) Debug.Log("movTexture is null");
		else {
			gameMgr.setMovieTexture(movTexture);
			movTexture.Play();
			gameMgr.audio.Play();
		}
	}
	public override void OnUpdate() {
		float ev = Time.time;
		if (Input.GetMouseButton(0)) {
			if (step == eLOGO_STEP.lsWAIT_MOVIE) {
				movTexture.Stop();
				gameMgr.audio.Stop();
				// The switch below runs in this same frame, so a skip goes to the title menu
				// without waiting a frame.
				step = eLOGO_STEP.lsQUIT_LOGO;
				timer = Time.time;
			}
		}
		switch (step) {
		case eLOGO_STEP.lsDISP_LOGO :
			if (movTexture.isPlaying == false) {
				step = eLOGO_STEP.lsDISP_WARNING;
				gameMgr.ReloadTexture("LOGO", "WARNING");
				// The warning texture is put in place with the fade value at 0 and brought up over
				// the next second.
				getSpr("LOGO").Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["LOGO"];
				getSpr("LOGO").Info.Visible = true;
				gameMgr.setAlpha(0.0f);
				timer = ev;
			}
			break;
		case eLOGO_STEP.lsPLAY_MOVIE :
			movTexture = (MovieTexture)Resources.Load("Movie/opmv");
			gameMgr.setMovieTexture(movTexture);
			movTexture.Play();
			gameMgr.audio.Play();
			step = eLOGO_STEP.lsWAIT_MOVIE;
			break;
		case eLOGO_STEP.lsWAIT_MOVIE : // OP-Movie
			if (movTexture.isPlaying == false) {
				step = eLOGO_STEP.lsQUIT_LOGO;
				timer = ev;
			}
			break;
		case eLOGO_STEP.lsDISP_WARNING :
			if ((ev-timer) < 1.0f) {
				gameMgr.setAlpha(ev-timer);
			} else {
				gameMgr.setAlpha(1.0f);
				step = eLOGO_STEP.lsWAIT_WARNING;
				timer = ev;
			}
			break;
		case eLOGO_STEP.lsWAIT_WARNING :
			if ((ev-timer) > 1.0f) {
				step = eLOGO_STEP.lsERASE_WARNING;
				timer = ev;
			}
			break;
		case eLOGO_STEP.lsERASE_WARNING :
			if ((ev-timer) < 1.0f) {
				gameMgr.setAlpha(1.0f-(ev-timer));
			} else {
				gameMgr.setAlpha(0.0f);
				step = eLOGO_STEP.lsPLAY_MOVIE;
				timer = ev;
			}
			break;
		case eLOGO_STEP.lsQUIT_LOGO :
			gameMgr.setAlpha(1.0f);
			ChangeMode(eGAMEMODE.GM_TITLEMENU);
			break;
		}
	}
}
