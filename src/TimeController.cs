using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The game clock: an hour lasts HourInSeconds of play; a day has 24 hours. Each hour may change
/// the time of day, which the field of view and the music follow; midnight starts the next day.
/// </summary>
public class TimeController : MonoBehaviour
{
	public enum TimeState
	{
		Morning,
		Day,
		Sunset,
		Dusk,
		NightHour,
		DeepNight
	}

	public delegate void OnTimeChange(TimeState state);
	public event OnTimeChange onTimeChange;
	public delegate void OnNextDay(int day);
	public event OnNextDay onNextDay;

	static TimeController _instance;
	public static TimeController Instance { get { return _instance; } }

	[SerializeField]
	int hourInSeconds = 30;
	[SerializeField]
	int startHour = 8;

	ObscuredInt day;
	ObscuredInt hour;
	float elapsed;
	TimeState state;

	void Awake()
	{
		_instance = this;
	}

	string SavePath
	{
		get { return GameController.instance.SlotSavePath + "&tag=time"; }
	}

	/// <summary>
	/// Takes the slot's saved day and hour, or day 1 at the start hour.
	/// </summary>
	public void Init()
	{
		day = 1;
		hour = startHour;
		if (ES2.Exists(SavePath))
		{
			int[] saved = ES2.LoadArray<int>(SavePath);
			day = saved[0];
			hour = saved[1];
		}
		elapsed = 0f;
		state = StateOf(hour);
	}

	public void Save()
	{
		ES2.Save<int>(new int[] { day, hour }, SavePath);
	}

	void Update()
	{
		if (!GameController.instance.IsPlaying(true))
			return;
		elapsed += Time.deltaTime;
		if (elapsed < hourInSeconds)
			return;
		elapsed -= hourInSeconds;
		hour = (hour + 1) % 24;
		if (hour == 0)
		{
			day++;
			GameController.instance.hud.ui_Message.Show(Translations.kDayText.Replace("%d", day.ToString()), false);
			if (onNextDay != null)
				onNextDay(day);
		}
		TimeState now = StateOf(hour);
		if (now != state)
		{
			state = now;
			ChangeFov();
			if (onTimeChange != null)
				onTimeChange(state);
		}
	}

	/// <summary>
	/// Morning from 6, day from 8, sunset from 18, dusk from 19, night from 21, deep night from
	/// midnight.
	/// </summary>
	static TimeState StateOf(int h)
	{
		if (h >= 21) return TimeState.NightHour;
		if (h >= 19) return TimeState.Dusk;
		if (h >= 18) return TimeState.Sunset;
		if (h >= 8) return TimeState.Day;
		if (h >= 6) return TimeState.Morning;
		return TimeState.DeepNight;
	}

	/// <summary>
	/// Darkness follows the time of day on the surface; caves keep their own.
	/// </summary>
	void ChangeFov()
	{
		if (state == TimeState.Morning)
			FovController.Instance.Day();
		else if (state == TimeState.Sunset)
			FovController.Instance.SunSet();
		else if (state == TimeState.Dusk)
			FovController.Instance.Dusk();
		else if (state == TimeState.NightHour)
			FovController.Instance.Night();
	}

	public int HourInSeconds { get { return hourInSeconds; } }
	public int Day { get { return day; } }
	public int Hour { get { return hour; } }
	public TimeState CurrentTimeState { get { return state; } }
	public bool dayTime { get { return hour >= 6 && hour < 19; } }
	public bool turnOnFov { get { return !dayTime; } }
}
