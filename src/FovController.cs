/*
 * Keeps one list of light sources per map floor and redraws a fog texture on this sprite for the
 * floor being viewed. Start subscribes to floor changes, builds the lists and starts a loop. The
 * loop calls UpdateFov every tenth of a second while the game is playing, a player exists, and
 * field of view is on, either globally or because a floor other than 0 is shown. UpdateFov resets
 * the area around each light and the player's last spot to the fog colour, draws the diamonds with
 * CreateCircle and uploads the texture. Time-of-day calls go through FovChange, which keeps a
 * single tagged fade coroutine that redraws at every step. Pixel positions are world position
 * times _fovSize, with no centring offset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using MovementEffects;

public class FovController : MonoBehaviour {
    [SerializeField] private int _textureSize = 256;
	[SerializeField] private Color _fogOfWarColor;
	/// <summary>
	/// World units to pixels; with 2, a light at (10,7) lands on pixel (20,14).
	/// </summary>
	[SerializeField] private int _fovSize = 2;

	/// <summary>
	/// Indexed by floor and built in Start, so registering before Start finds it null.
	/// </summary>
	private List<Objects>[] _revealers;
    /// <summary>
    /// Where the player was drawn last update, so that spot can be reset; zero means there is
    /// nothing to clear.
    /// </summary>
    private Vector2 lastPlayerPosition = Vector2.zero;
	private Texture2D _texture;
	private Color[] _pixels;
	private SpriteRenderer sprite;
	private Transform myTransform;
	private static FovController _instance;
    private Vector2 tmpV2;
    private GameController gc;
    /// <summary>
    /// Keeps the loop drawing on floors other than 0 even when the time controller has field of
    /// view off.
    /// </summary>
    private bool fovOn;
    /// <summary>
    /// With radius 4, the centre pixel loses 5*0.075 = 0.375 alpha.
    /// </summary>
    private const float FovIncrement = 0.075f;

	public static FovController Instance
	{
		get { return _instance; }
	}


	void Awake()
	{
		_instance = this;
		myTransform = transform;

		Renderer rend = GetComponent<Renderer>();
		Material fovMat = null;

        if (rend != null)
        {
            fovMat = rend.material;
        }

        _texture = new Texture2D(_textureSize, _textureSize, TextureFormat.ARGB32, false);
		_texture.wrapMode = TextureWrapMode.Clamp;
		_texture.filterMode = FilterMode.Point;
		_pixels = _texture.GetPixels();
        
        ClearPixels();
 		
		fovMat.mainTexture = _texture;
 		
		Rect rect = new Rect(0, 0, _texture.width, _texture.height);
		sprite = GetComponent<SpriteRenderer>();
		sprite.sprite = Sprite.Create(_texture, rect, new Vector2(0.5f, 0.5f), _textureSize);
 		ClearPixels();
		_texture.SetPixels(_pixels);
        _texture.Apply(false);
	}

	void Start ()
    {
        gc = GameController.instance;
        gc.map.onFloorChanged += Gc_map_onFloorChanged;

        _revealers = new List<Objects>[gc.map.Floors];
        for (int i = 0; i < gc.map.Floors; i++){
            _revealers[i] = new List<Objects>();
        }

        Timing.RunCoroutine(_Loop());
	}

    public void RegisterRevealer(Objects obj, int floor)
    {
        if (!_revealers[floor].Contains(obj))
        {
            _revealers[floor].Add(obj);

            // The circle is drawn at once so a new light on the shown floor appears before the
            // next loop tick.
            tmpV2 = obj.MyRoundedPosition * _fovSize;
            if (floor == gc.map.CurrentFloor)
                CreateCircle((int)tmpV2.x, (int)tmpV2.y, obj.asset.LightRadius);
        }
    }

    public void RemoveRevealer(Objects obj, int floor)
    {
        if (_revealers[floor].Contains(obj))
        {
            _revealers[floor].Remove(obj);
            // Resets the square this light covered to plain fog.
            tmpV2 = obj.MyRoundedPosition * _fovSize;
            ClearLastPosition(tmpV2, obj.asset.LightRadius);
        }
    }

    /// <summary>
    /// Only the lists are emptied; the pixel buffer is left as it is.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < _revealers.Length; i++){
            _revealers[i].Clear();
        }
    }

    /// <summary>
    /// Floor 0 follows the time of day; any other floor goes straight to night fog and forces the
    /// loop on.
    /// </summary>
    public void Init(int floor, TimeController.TimeState time)
    {
        if (floor == 0){
            FovUpdateByTime(time);
        }else{
            Night(instant: true);
            fovOn = true;
        }
    }

    /// <summary>
    /// Day and Morning clear the fog, while DeepNight and NightHour both use night; states not
    /// listed leave the fog unchanged.
    /// </summary>
    private void FovUpdateByTime(TimeController.TimeState state)
    {
        if (state == TimeController.TimeState.Day || state == TimeController.TimeState.Morning)
        {
            Day(instant: true);
        }
        else if (state == TimeController.TimeState.DeepNight)
        {
            Night(instant: true);
        }
        else if (state == TimeController.TimeState.Dusk)
        {
            Dusk(instant: true);
        }
        else if (state == TimeController.TimeState.Sunset)
        {
            SunSet(instant: true);
        }
        else if (state == TimeController.TimeState.NightHour)
        {
            Night(instant: true);
        }
    }

    /// <summary>
    /// Returning to floor 0 hands control back to the time controller's flag and current time
    /// state.
    /// </summary>
    private void Gc_map_onFloorChanged(Vector2 holePosition, int floor)
    {
        if (floor == 0)
        {
            fovOn = false;

            FovUpdateByTime(TimeController.Instance.CurrentTimeState);
        }
        else
        {
            fovOn = true;

            Night(instant: true);
        }
    }



	private void ClearPixels(){
		for(int i = 0; i < _pixels.Length; i++){
            _pixels[i] = _fogOfWarColor;
		}
	}

	public void DrawMapInEditor()
	{
	}

    /// <summary>
    /// Resets the square of side 2*radius+1 centred on the position, which covers the whole diamond
    /// CreateCircle drew there; indices below 0 are skipped and those past the end are absorbed by
    /// the catch.
    /// </summary>
    private void ClearLastPosition(Vector2 lastPosition, int radius)
    {
        // Zero marks an unset position, such as lastPlayerPosition before the first update; a
        // light at pixel (0,0) is skipped too.
        if (lastPosition == Vector2.zero)
            return;

        int posX = (int)lastPosition.x, 
            posY = (int)lastPosition.y;

        int radX0 = (posX - radius),
            radX1 = (posX + radius),
            radY0 = (posY - radius),
            radY1 = (posY + radius);

        for (int radY = radY0; radY <= radY1; radY++)
        {
            for (int radX = radX0; radX <= radX1; radX++)
            {
                int i = _textureSize * radY + radX;
                if (i < 0)
                    continue;
                try
                {    
                    _pixels[i] = _fogOfWarColor;
                }
                catch (IndexOutOfRangeException)
                { }
            }
        }
    }

	/// <summary>
	/// Clearing must come before drawing because CreateCircle subtracts from the existing alpha, so
	/// without it each tick would lighten the same pixels further.
	/// </summary>
	public void UpdateFov()
	{
        // Any null reference abandons the whole update, skipping the upload and the store of
        // lastPlayerPosition.
        try
        {
            int floorIndex = gc.map.CurrentFloor;

            for (int i = 0; i < _revealers[floorIndex].Count; i++)
            {
                // Lights are cleared at their current position; only the player's previous
                // position is tracked.
                ClearLastPosition(_revealers[floorIndex][i].MyRoundedPosition * _fovSize, _revealers[floorIndex][i].asset.LightRadius);
            }
            ClearLastPosition(lastPlayerPosition, gc.player.asset.LightRadius);

            // Add player
            Vector2 lastRevealerPosition = gc.player.MyPosition * _fovSize;
            // The player's position is not rounded; the int casts truncate it.
            if (gc.player.Light)
            {
                CreateCircle((int)lastRevealerPosition.x, (int)lastRevealerPosition.y, gc.player.asset.LightRadius);
            }

            // Add light obj
            for (int i = 0; i < _revealers[floorIndex].Count; i++)
            {
                tmpV2 = _revealers[floorIndex][i].MyRoundedPosition * _fovSize;
                CreateCircle((int)tmpV2.x, (int)tmpV2.y, _revealers[floorIndex][i].asset.LightRadius);
            }
            
            
            _texture.SetPixels(_pixels);
            _texture.Apply(false);
            
            // Stored even when the light is off, so the next call still clears this spot.
            lastPlayerPosition = lastRevealerPosition;
        }
        catch (NullReferenceException)
        { }
    }
	
	private IEnumerator<float> _Loop() {
		while(true){
			if (gc.IsPlaying(true) && gc.player != null && 
                (TimeController.Instance.turnOnFov || fovOn)){

                UpdateFov();
				yield return Timing.WaitForSeconds(.1f);
			}
			else
			{
				yield return Timing.WaitForSeconds(1f);
			}
		}
	}
	
    private float FovStep
    {
        get { return FovIncrement; }
    }
    

	/// <summary>
	/// A pixel at Manhattan distance d from the origin loses FovStep*(radius+1-d) alpha, added to
	/// any loss already in the buffer; for example, radius 4 takes 0.375 at the centre and 0.075 at
	/// the tips.
	/// </summary>
	private void CreateCircle(int originX, int originY, int radius) {
		Color pixel = _fogOfWarColor;
		int radX0 = (originX - radius),
			radX1 = (originX + radius),
			radY0 = (originY - radius),
			radY1 = (originY + radius);
		
		// Off-axis column limits: a single column on the top row, widening by one per row to the
		// origin row, then narrowing.
		int ODX0 = originX,
		ODX1 = originX;
		int low = -1;
		
		for(int radY = radY0; radY <= radY1; radY++) {
			for(int radX = radX0; radX <= radX1; radX++) {
				int i = _textureSize * radY + radX;
                if (i >= _pixels.Length || i < 0)
                    continue;
                pixel = _pixels[i];
                if ((radX == originX) || (radY == originY)) {
					if (radY == originY) {
						int sub = radX - originX;
						if (sub > 0)
							sub *= -1;
						sub = sub + radius + 1;
						pixel.a -= FovStep * sub;
					} else {
						pixel.a -= (FovStep * (low+1)) + FovStep;
					}
					_pixels[i] = pixel;
				} else {
					float small = 0;
					if (radX < originX){
						if (radX < ODX0){
							continue;
						}
						low++;
						
					}else if (radX > originX){
						if (radX > ODX1){
							continue;
						}
						
						low--;
						// Offsets low being decremented before use, so the right half mirrors the
						// left.
						small = FovStep;
					}
					
				
					pixel.a -= (FovStep * low) + FovStep + small;
					_pixels[i] = pixel;
				}
				
				
			}
			if (radY < originY){
				ODX0--;
				ODX1++;
			} else if (radY >= originY){
				ODX0++;
				ODX1--;
			}
		}
	}

 	/// <summary>
 	/// Steps taken while not playing are not counted, so a pause stretches the fade; each counted
 	/// step lerps by 2*deltaTime, then refills and redraws so the new colour shows at once.
 	/// </summary>
 	private IEnumerator<float> _ColorLerp(Color color, bool enable){
		int times = 0;
		
		while(times < 50){
			yield return Timing.WaitForSeconds(.025f);
            if (gc.IsPlaying(true))
            {
                times++;
                _fogOfWarColor = Color.Lerp(_fogOfWarColor, color, 2 * Time.deltaTime);
                ClearPixels();
                UpdateFov();
            }
		}	
		sprite.enabled = enable;
        
	}

    /// <summary>
    /// With deltaTime 0.02, each step covers 30% of the remaining gap, since Color.Lerp clamps t to
    /// 1.
    /// </summary>
    private IEnumerator<float> _ColorLerpQuick(Color color, bool enable)
    {
        int times = 0;
        if (enable)
        {
            // Shown before fading in so the darkening is visible; hiding waits until the end.
            sprite.enabled = enable;
        }

        while (times < 15)
        {
            yield return Timing.WaitForSeconds(.025f);
            if (gc.IsPlaying(true))
            {
                times++;
                _fogOfWarColor = Color.Lerp(_fogOfWarColor, color, 15 * Time.deltaTime);
                ClearPixels();
                UpdateFov();
            }
        }
        sprite.enabled = enable;

    }


    public void SunSet(bool instant = false)
    {
        // Only alpha changes; RGB stays as it is.
        Color color = _fogOfWarColor;
        color.a = .35f;
        FovChange(instant, color, true);
    }

	public void Dusk(bool instant = false){
		Color color = _fogOfWarColor;
		color.a = .65f;
        FovChange(instant, color, true);
    }
	
	public void Night(bool instant = false){
		Color color = _fogOfWarColor;
		color.a = .9f;
        FovChange(instant, color, true);
    }
	
	public void Day(bool instant = false){
		Color color = _fogOfWarColor;
		color.a = 0f;
        FovChange(instant, color, false);
	}

    private void FovChange(bool instant, Color color, bool enable)
    {
        if (!gc.IsPlaying(true))
            return;

        // Killing the "Color" tag first leaves one fade running, so a later call replaces an
        // earlier one.
        if (instant)
        {
            Timing.KillCoroutines("Color");
            Timing.RunCoroutine(_ColorLerpQuick(color, enable), "Color");
        }
        else
        {
            // Gradual time-of-day fades apply only on floor 0; other floors keep the night fog set
            // on the floor change.
            if (gc.map.CurrentFloor != 0)
                return;

            Timing.KillCoroutines("Color");
            Timing.RunCoroutine(_ColorLerp(color, enable), "Color");
        }
    }

}
