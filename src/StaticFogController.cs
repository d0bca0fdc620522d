/*
 * Paints a fog-of-war overlay into a square texture through a CPU-side pixel array, shown by this
 * object's sprite and material. Revealers are the direct children of the transform passed to Init.
 * Each revealer's local position, scaled by _fovSize, picks a pixel where a diamond of changed
 * alpha is cut into the fog. UpdateFov repaints every revealer's square to fog, then draws every
 * diamond, then uploads the array. The colour coroutines shift the fog colour a little each tick
 * and redraw through the same path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class StaticFogController : MonoBehaviour {
	
	[SerializeField]
	private Color _fogOfWarColor;

    [SerializeField]
    private int _textureSize = 256;	
    
	private Texture2D _texture;

    /// <summary>
    /// Kept in GetPixels order, rows from the bottom up, so pixel (x, y) sits at _textureSize * y +
    /// x; it only reaches the texture through SetPixels and Apply.
    /// </summary>
    private Color[] _pixels;

    /// <summary>
    /// With 2, a local position of (10, 20) lands on column 20, row 40.
    /// </summary>
    [SerializeField]
    private int _fovSize = 2;

    /// <summary>
    /// Created in Start, so Reset and Init need Start to have run.
    /// </summary>
    private List<Transform> _revealers;    

    private SpriteRenderer sprite;

    private Transform myTransform;    

    private static StaticFogController _instance;

    public static StaticFogController Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {			
        _instance = this;

        myTransform = transform;

        Renderer rend = GetComponent<Renderer>();

        Material material = null;

        if (rend != null)
            material = rend.material;

        _texture = new Texture2D(_textureSize, _textureSize, TextureFormat.ARGB32, false);

        _texture.wrapMode = TextureWrapMode.Clamp;
        _texture.filterMode = FilterMode.Point;

        _pixels = _texture.GetPixels();

        ClearPixels();

        material.mainTexture = _texture;

        Rect rec = new Rect(0, 0, _texture.width, _texture.height);

        sprite = GetComponent<SpriteRenderer>();

        // A pixels-per-unit value equal to _textureSize makes the sprite one world unit wide at
        // scale 1.
        sprite.sprite = Sprite.Create(_texture, rec, new Vector2(0.5f, 0.5f), _textureSize);       

        ClearPixels();
        _texture.SetPixels(_pixels);
        _texture.Apply();
    }
    
    void Start()
    {
        gc = GameController.instance;

        _revealers = new List<Transform>();
    }

    private int LightRadius
	{
		get { return 9; }
	}

	private void RegisterRevealer(Transform obj) 
	{
		if (_revealers.Contains (obj))
			return;
		
         _revealers.Add (obj);

         tmpV2 = obj.localPosition * _fovSize;
         CreateCircle ((int)tmpV2.x, (int)tmpV2.y, LightRadius);
    }

	private void RemoveRevealer(Transform obj)
	{
        if (!_revealers.Contains(obj))
            return;

        _revealers.Remove(obj);

        tmpV2 = obj.localPosition * _fovSize;
        ClearLastPosition(tmpV2, LightRadius);        
    }

    public void Reset()
    {
        for (int i = 0; i < _revealers.Count; ++i)
            ClearLastPosition(_revealers[i].localPosition * _fovSize, LightRadius);
        _revealers.Clear();
    }

    /// <summary>
    /// Only direct children become revealers; the single UpdateFov then draws and uploads them all.
    /// </summary>
    public void Init(Transform objs) {
        Reset();

        for (int i = 0; i < objs.childCount; ++i)
            RegisterRevealer(objs.GetChild(i));

        UpdateFov();
    }

    private void ClearPixels()
    {
        for (int i = 0; i < _pixels.Length; i++)
            _pixels[i] = _fogOfWarColor;
    }


    private Vector2 lastPlayerPosition = Vector2.zero;

    /// <summary>
    /// Restores a (2 * radius + 1) square to plain fog, undoing what CreateCircle changed there; a
    /// position of exactly zero clears nothing.
    /// </summary>
    private void ClearLastPosition(Vector2 lastPosition, int radius)
    {
        if (lastPosition == Vector2.zero)
            return;

        int lx = (int)lastPosition.x;
        int ly = (int)lastPosition.y;

        int sx = lx - radius;
        int endx = lx + radius;

        int sy = ly - radius;
        int endy = ly + radius;

        for (int y = sy; y <= endy; y++)
            for (int x = sx; x <= endx; x++)
            {
                int index = _textureSize * y + x;
               
                if (index < 0)                
                    continue;
                
                try
                {
                    _pixels[index] = _fogOfWarColor;
                }
                catch (System.IndexOutOfRangeException)
                {

                }                
            }         
    }

    private Vector2 tmpV2;

    /// <summary>
    /// CreateCircle changes each pixel's current alpha, so without the first pass every call would
    /// apply the cut again; all squares are cleared before any diamond is drawn so one revealer's
    /// clearing cannot erase another's overlapping diamond.
    /// </summary>
    private void UpdateFov()
    {
        // A NullReferenceException anywhere below ends the update without uploading.
        try
        {
            for (int i = 0; i < _revealers.Count; ++i)            
                ClearLastPosition(_revealers[i].localPosition * _fovSize, LightRadius);            

            for (int i = 0; i < _revealers.Count; ++i)
            {              
                tmpV2 = _revealers[i].localPosition * _fovSize;
                CreateCircle((int)tmpV2.x, (int)tmpV2.y, LightRadius);
            }

            _texture.SetPixels(_pixels);
            _texture.Apply();
        }
        catch (System.NullReferenceException)
        {
        }
    }
   
    private float FovStep
    {
        get { return 0.075f; }


    }
    /// <summary>
    /// Walks the square row by row but writes only a diamond, the pixels whose horizontal plus
    /// vertical distance from the origin is at most radius.
    /// </summary>
    private void CreateCircle(int originX, int originY, int radius)
    {
        Color c = _fogOfWarColor;

        int startx = originX - radius;
        int endx = originX + radius;

        int starty = originY - radius;
        int endy = originY + radius;

        // These are the diamond's left and right edges: on the first row only the centre column is
        // drawn, they widen by one per row up to originY and narrow after it.
        int sideX = originX;
        int sideX2 = originX;
        // Each drawn pixel left of centre adds one and each right of it takes one away, so a row
        // with no pixel skipped by the bounds checks ends with step back where it began.
        int step = -1;
        for (int y = starty; y <= endy; y++)
        {
            for (int x = startx; x <= endx; x++)
            {
                // Indices outside the whole array are skipped, and an x outside the texture width
                // is not written, so it does not run into the neighbouring row.
                int index = _textureSize * y + x;
                if (index >= _pixels.Length)
                    continue;

                if (index < 0)
                    continue;

                c = _pixels[index];

                if (x == originX || y == originY)
                {
                                     
                    // On the centre row the cut is FovStep * (radius + 1 - |x - originX|), so with
                    // radius 9 the origin loses 0.75 alpha and the row ends lose 0.075; elsewhere
                    // on the centre column it comes to FovStep * step.
                    if (y == originY)
                    {
                        int acc = x - originX;

                        if (acc > 0)
                            acc *= -1;

                        int accS = acc + radius + 1;
                        c.a -= FovStep * accS;
                    }         
                    else
                        c.a -= FovStep * (step + 1) - FovStep;

                    if (x >= 0 && x < _textureSize)
                        _pixels[index] = c;
                }
                else
                {
                    // Two rows below the top, with radius 9, step runs 0 and 1 on the left and 0
                    // and -1 on the right, giving cuts of -0.075, 0, -0.15 and -0.225; a negative
                    // cut adds alpha.
                    float colon = 0;
                    if(x < originX)
                    {
                         if (x < sideX)
                            continue;

                        step++;
                    }
                    else if (x > originX)
                    {
                        if (x > sideX2)
                            continue;

                        step--;
                        colon = FovStep;
                    }

                    c.a -= FovStep * step - FovStep - colon;                          
                    if (x >= 0 && x < _textureSize)
                        _pixels[index] = c;
                }
                 
            }

            if (y < originY)
            {
                sideX--;
                sideX2++;
            }
            else if (y >= originY)
            {
                sideX++;
                sideX2--;
            }
        }
    }

    IEnumerator< float> _ColorLerp(Color color, bool enable)
    {
        int times = 0;

        while (times < 50)
        {
            yield return Timing.WaitForSeconds(0.025f);

            // Ticks are counted only while playing, so a pause stretches the fade instead of using
            // it up.
            if (!gc.IsPlaying(true)) continue;

            times++;

            // The fraction comes from frame time: at 0.016 seconds it is 0.032 per tick, leaving
            // about a fifth of the gap after 50 ticks.
            _fogOfWarColor = Color.Lerp(_fogOfWarColor, color, Time.deltaTime * 2f);
            
            // The fog colour is baked into every pixel, so the whole array is refilled before
            // redrawing.
            ClearPixels();
            UpdateFov();
        }

        sprite.enabled = enable;
    }

    IEnumerator<float> _ColorLerpQuick(Color color, bool enable)
    {
        int times = 0;

        // Showing switches the sprite on first so the fade-in is seen; hiding waits for the loop
        // to end.
        if (enable)        
            sprite.enabled = enable;
        

        while (times < 15)
        {
            yield return Timing.WaitForSeconds(0.025f);

            if (!gc.IsPlaying(true)) continue;

            times++;

            // At 0.016 seconds per frame this is 0.24 per tick, leaving under 2% of the gap after
            // 15 ticks.
            _fogOfWarColor = Color.Lerp(_fogOfWarColor, color, Time.deltaTime * 15f);

            ClearPixels();
            UpdateFov();
        }

        sprite.enabled = enable;
    }

    private GameController gc;
    private bool fovOn;
    /// <summary>
    /// Both fades share the "Color" tag and the running one is killed first, so a new fade started
    /// here replaces the old.
    /// </summary>
    private void FovChange(bool instant, Color color, bool enable)
    {
        if (!gc.IsPlaying(true)) return;

        if (instant)
        {            
            Timing.KillCoroutines("Color");
            Timing.RunCoroutine(_ColorLerpQuick(color, enable), "Color");
        }     
        else
        {
            // Only the slow fade is limited to floor 0.
            if (gc.map.CurrentFloor != 0)
                return;

            Timing.KillCoroutines("Color");
            Timing.RunCoroutine(_ColorLerp(color, enable), "Color");
        }      
    }
}
