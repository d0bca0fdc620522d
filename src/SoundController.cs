/*
 * Plays background music and sound effects through AudioController, choosing the music track from
 * whether the player is on floor 0 and whether it is day, with rain overriding day and night.
 * Start reads the saved sound and music switches, applies them and subscribes to inventory, HUD,
 * map and time events. Floor and time events update groundLevel and day, then call CheckMusic,
 * which picks one of the Play*Music methods. Those route through SwitchMusic, which records
 * _currentMusic even while music is off, so that turning music back on in MusicToggle resumes the
 * right track.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UIEnums;
using InAudioSystem;


public class SoundController : MonoBehaviour {

	[SerializeField]
	private InAudioNode soundNode;
	public InMusicGroup[] musicGroups;

	Music _currentMusic;

	GameObject cam;

	bool isMusicOn;

	bool groundLevel = true;
	bool day = true;

	void Start() {
		cam = Camera.main.gameObject;
		// Both switches default to 1, so a first launch starts with sound and music on.
		bool isSoundOn = PlayerPrefs.GetInt("sound", 1) == 1 ? true : false;
		isMusicOn = PlayerPrefs.GetInt("music", 1) == 1 ? true : false;
		// With no track chosen yet, night music is stored so that PlayDayMusic below has a track
		// to switch away from; it then moves to day or rain music.
		if (_currentMusic == Music.None)
			_currentMusic = Music.NightMusic;
		SoundToggle(isSoundOn);
        MusicToggle(isMusicOn);
		// Day music is requested whatever the time; Init and the time and floor events correct it
		// afterwards.
		PlayDayMusic();

		GameController.instance.inventory.onPlaySound += PlaySfx;
		GameController.instance.hud.ui_ItemInfo.onPlaySound += PlaySfx;
		GameController.instance.map.onFloorChanged += GameController_instance_map_onFloorChanged;
		GameController.instance.time.onTimeChange += GameController_instance_time_onTimeChange;
		GameController.instance.hud.ui_GiftSpin.onClosed += CheckMusic;
	}

	/// <summary>
	/// Sets the floor and time-of-day state directly and applies it at once, for example when a
	/// loaded game starts underground or at night.
	/// </summary>
	public void Init(int floor, bool morning) 
	{
		day = morning;
		groundLevel = floor == 0;
		CheckMusic();
	}

	void GameController_instance_time_onTimeChange (TimeController.TimeState state)
	{
		// Only Morning and Dusk change the day flag; any other state keeps it and just rechecks
		// the track.
		if(state == TimeController.TimeState.Morning)
		{
			day = true;
		}else if(state == TimeController.TimeState.Sunset)
		{
			// At Sunset music stops only on the surface in dry weather, and CheckMusic is skipped,
			// so nothing restarts until the next state change.
			if (groundLevel && !WeatherController.instance.Raining)
				StopMusic ();
			return;
		}else if(state == TimeController.TimeState.Dusk)
		{
			day = false;
		}

		CheckMusic();

	}

	void CheckMusic() 
	{
		// Any floor other than 0 gets cave music regardless of time or rain.
		if (groundLevel) {
			if (day)
				PlayDayMusic ();
			else 
				PlayNightMusic ();
		} else {
			PlayCaveMusic ();
		}
	}

	void GameController_instance_map_onFloorChanged (Vector2 holePosition, int floor)
	{
		if (floor == 0)
			groundLevel = true;
		else
			groundLevel = false;
		CheckMusic ();
	}

	/// <summary>
	/// The current state is read from PlayerPrefs rather than a field, flipped, saved and applied;
	/// the new state is returned. The click is played before the new mute state takes effect.
	/// </summary>
	public bool ToggleSound(bool log = true) {
		PlayClick();
		bool val = PlayerPrefs.GetInt("sound", 1) == 1 ? true : false;
		val = !val;
		if(log)
			MyAnalytics.LogClick ("Turning sound " + (!val ? "OFF" : "ON"), "Click");
		PlayerPrefs.SetInt ("sound", val ? 1 : 0);
		SoundToggle (val);

		return val;
	}

	public bool ToggleMusic(bool log = true) {
		PlayClick();
		bool val = PlayerPrefs.GetInt("music", 1) == 1 ? true : false;
		val = !val;
		if(log)
			MyAnalytics.LogClick ("Turning music " + (!val ? "OFF" : "ON"), "Click");
		PlayerPrefs.SetInt ("music", val ? 1 : 0);
		MusicToggle (val);
		return val;
	}

	/// <summary>
	/// Sfx.None is ignored; any other value is played by its string name.
	/// </summary>
	public void PlaySfx(Sfx sfx) {
		if (sfx != Sfx.None)
			AudioController.Play(sfx.AsString());
	}

	public void StopSfx(Sfx sfx) {
		if (sfx != Sfx.None)
			AudioController.Stop(sfx.AsString());
	}

	public void PauseMusic(bool pause)
	{
		if(pause)
			AudioController.PauseMusic(0f);
		else
			AudioController.UnpauseMusic(0f);
	}

	public void PlayClick()
	{
		PlaySfx (Sfx.click);
	}

	/// <summary>
	/// Turning music on always restarts _currentMusic at volume 1.
	/// </summary>
	void MusicToggle(bool on)
	{
		if (on) {
			isMusicOn = true;
			AudioController.PlayMusic (_currentMusic.AsString(), 1f, 0f, 0f);
		} else {
			isMusicOn = false;
			AudioController.StopMusic ();
		}
	}

	void SoundToggle(bool on) {
		AudioController.MuteSound (!on);
	}	

	void PlayMusic()
	{
		if(!isMusicOn)
			return;

		AudioController.PlayMusic(_currentMusic.AsString(), 1f, 0f, 0f);
	}

	void StopMusic()
	{
		AudioController.StopMusic();
	}

	public void PauseAndResumeCurrentMusic()
	{
		// Returns early when music is off so a track the player disabled is not resumed.
		if(!isMusicOn)
			return;
		AudioController.PauseMusic(0.25f);
		AudioController.UnpauseMusic(3f);
	}

	/// <summary>
	/// Returns early only when the same track is already playing. Otherwise `to` becomes the
	/// current track even while music is off, so MusicToggle can start it later.
	/// </summary>
	void SwitchMusic(Music from, Music to, float volumn = 1, float fadeToVolume = 0.25f)
	{
		if (from == to && AudioController.IsPlaying (from.AsString ())) {
			return;
		}
		_currentMusic = to;
		if(!isMusicOn)
			return;
		if (from != Music.None)
		{
			AudioController.PauseMusic(1f);
		}

		AudioController.PlayMusic(to.AsString(), volumn,0.5f, 0);
	}

	/// <summary>
	/// Rain takes priority over day music. If no track is set, day music is only recorded and not
	/// played; if day music is already current, nothing happens.
	/// </summary>
	public void PlayDayMusic() 
	{	
		if(WeatherController.instance.Raining)
		{
			SwitchMusic(_currentMusic, Music.RainMusic, 0.25f, 0.25f);
			return;
		}

		if(_currentMusic != Music.None && _currentMusic != Music.DayMusic)
		{
			SwitchMusic(_currentMusic, Music.DayMusic, 0.25f, 0.25f);
		}else if(_currentMusic == Music.None)
		{
			_currentMusic = Music.DayMusic;		
		}
	}
	
	public void PlayNightMusic() 
	{
		if(WeatherController.instance.Raining)
		{
			SwitchMusic(_currentMusic, Music.RainMusic, 0.25f, 0.25f);
			return;
		}
		
		if(_currentMusic != Music.None && _currentMusic != Music.NightMusic)
		{
			SwitchMusic(_currentMusic, Music.NightMusic, 0.25f, 0.25f);
		}else if(_currentMusic == Music.None)
		{
			_currentMusic = Music.NightMusic;		
		}
	}

	public void PlayGiftMusic()
	{
		// Gift, cave and arena music follow the same pattern as day music but at volume 1 and with
		// no rain check.
		if(_currentMusic != Music.None && _currentMusic != Music.GiftMusic)
		{
			SwitchMusic(_currentMusic, Music.GiftMusic, 1f ,0.25f);
		}else if(_currentMusic == Music.None)
		{
			_currentMusic = Music.GiftMusic;		
		}
	}

	public void PlayCaveMusic()
	{
		if(_currentMusic != Music.None && _currentMusic != Music.CaveMusic)
		{
			SwitchMusic(_currentMusic, Music.CaveMusic ,1f ,0.25f);
		}else if(_currentMusic == Music.None)
		{
			_currentMusic = Music.CaveMusic;		
		}
	}

	public void PlayArenaMusic()
	{
		if(_currentMusic != Music.None && _currentMusic != Music.ArenaMusic)
		{
			SwitchMusic(_currentMusic, Music.ArenaMusic ,1f ,0.25f);
		}else if(_currentMusic == Music.None)
		{
			_currentMusic = Music.ArenaMusic;		
		}
	}

	public void PlayMusic(Music music)
	{
		// A None argument is ignored while a track is current. With no current track, the argument
		// is only stored, not played.
		if(_currentMusic != Music.None && music != Music.None && _currentMusic != music)
		{
			SwitchMusic(_currentMusic, music ,1f ,0.25f);
		} else if (_currentMusic == Music.None)
		{
			_currentMusic = music;		
		}
	}

}
