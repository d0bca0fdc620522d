/*
 * Keeps a square fog texture on this object's sprite and, while the game is playing and field of
 * view is switched on, refills it with the fog colour every tenth of a second and lightens a
 * diamond around each registered revealer. Awake builds the texture, pixel buffer and sprite, and
 * Start launches the polling loop through the Timing scheduler. RegisterRevealer and
 * RemoveRevealer edit the list that the loop reads. For each revealer, the loop casts a short ray
 * downward on the fog layer and maps the hit point to a pixel before calling CreateCircle. SunSet,
 * Dusk, Night and Day fade the fog colour's alpha, and the loop's next refill uses the new colour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
 
public class FogOfWarController : MonoBehaviour {
 
	[SerializeField] private int _textureSize = 256;
	[SerializeField] private Color _fogOfWarColor;
	[SerializeField] private LayerMask _fogOfWarLayer;
	
	/// <summary>
	/// Alpha removed per step of closeness to a circle's centre.
	/// </summary>
	private const float _FovStep = 0.05f;
	
	private Texture2D _texture;
	private Color[] _pixels;
	private List<Objects> _revealers;
	/// <summary>
	/// Sprite pixels per unit equal the texture size, so the sprite spans lossyScale.x world units;
	/// for example, 256 pixels at scale 32 gives 8 pixels per unit.
	/// </summary>
	private int _pixelsPerUnit;
	private Vector2 _centerPixel;
	private SpriteRenderer sprite;
	private Transform myTransform;
	
	private static FogOfWarController _instance;
	public static FogOfWarController Instance
	{
		get { return _instance; }
	}

	void Awake() {
		_instance = this;
		myTransform = transform;
		// Reused buffer for RaycastNonAlloc; only the first hit is ever read.
		hit = new RaycastHit2D[10];
		
		if (!SystemInfo.supportsComputeShaders) {
			Debug.LogWarning ("No Compute Shader support!");
		}
 		Renderer rend = GetComponent<Renderer>();
 		Material fogOfWarMat = null;
 		if (rend != null)
		{
			fogOfWarMat = rend.material;
		}
		
		if (fogOfWarMat == null) {
			Debug.LogError("Material for Fog Of War not found!");
			// Returning here leaves the texture, pixel buffer and revealer list unset.
			return;
		}
 
        _texture = new Texture2D(_textureSize, _textureSize, TextureFormat.ARGB32, false);
        _texture.wrapMode = TextureWrapMode.Clamp;
        _texture.filterMode = FilterMode.Point;
        _pixels = _texture.GetPixels();
        ClearPixels();
        fogOfWarMat.mainTexture = _texture;
        _revealers = new List<Objects>();
        
        // Only the x scale is read, so the mapping assumes the sprite is scaled equally on both
        // axes.
        _pixelsPerUnit = Mathf.RoundToInt(_textureSize/myTransform.lossyScale.x);
        // Texture centre, which matches the sprite's 0.5 pivot so that this object's position maps
        // here.
        _centerPixel = new Vector2(_textureSize*.5f, _textureSize*.5f);
        
		Rect rect = new Rect(0, 0, _texture.width, _texture.height);
		sprite = GetComponent<SpriteRenderer>();
		sprite.sprite = Sprite.Create(_texture, rect, new Vector2(0.5f, 0.5f), _textureSize);
		ClearPixels();
		_texture.SetPixels(_pixels);
        _texture.Apply(false);
	}
 
	void Start(){
		Timing.RunCoroutine(_Loop());
	}
 
	public void RegisterRevealer(Objects obj) {
		// Contains stops a revealer from being drawn twice per tick.
		if (!_revealers.Contains(obj)) {
			_revealers.Add(obj);
		}
	}
 
	public void RemoveRevealer(Objects obj) {
		_revealers.Remove(obj);
	}
 
	private void ClearPixels() {
		for (int i = 0; i < _pixels.Length; i++) {
			_pixels[i] = _fogOfWarColor;
		}
	}
 
	/// <summary>
	/// Lightens a diamond around the origin: a pixel at Manhattan distance d loses
	/// _FovStep*(radius+1-d) alpha, so with radius 3 the centre loses 0.2, a pixel one step
	/// diagonally loses 0.1 and the tips lose 0.05. Losses subtract from the pixel's current alpha,
	/// so the buffer must be refilled first and overlapping lights stack.
	/// </summary>
	private void CreateCircle(int originX, int originY, int radius) {
		Color pixel = _fogOfWarColor;
		int radX0 = (originX - radius),
			radX1 = (originX + radius),
			radY0 = (originY - radius),
			radY1 = (originY + radius);
		
		// Column limits for off-axis pixels in the current row: they start at the centre column on
		// the top row, widen by one each row down to the origin row, then narrow again.
		int ODX0 = originX,
		ODX1 = originX;
		// Rises by one per left-half pixel and falls by one per right-half pixel, so it returns to
		// its starting value after each row.
		int low = -1;
		
		for(int radY = radY0; radY <= radY1; radY++) {
			for(int radX = radX0; radX <= radX1; radX++) {
				int i = _textureSize*radY+radX;
				// Indexes that fall off either end of the flat array are skipped, and a column
				// outside the texture is not written, so a circle does not wrap onto the next row.
				if (i >= _pixels.Length || i < 0)
					continue;
				pixel = _pixels[i];
				// The centre row and centre column are drawn across the whole bounding box, which
				// reaches the four tips that the ODX limits alone would skip.
				if ((radX == originX) || (radY == originY)) {
					if (radY == originY) {
						int sub = radX - originX;
						if (sub > 0)
							sub *= -1;
						// sub = radius+1-|dx|; with radius 3, dx=0 gives 4 and dx=±3 gives 1.
						sub = sub + radius + 1;
						pixel.a -= _FovStep * sub;
					
					}else{
						// On a row k rows below the top tip, low has climbed to k-1 by here, so
						// this removes _FovStep*(k+1).
						pixel.a -= (_FovStep * (low+1)) + _FovStep;
					}
					if (radX >= 0 && radX < _textureSize)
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
						// low is decremented before use on the right half; small offsets that so
						// the halves mirror each other.
						small = _FovStep;
					}
					
				
					pixel.a -= (_FovStep * low) + _FovStep + small;
					if (radX >= 0 && radX < _textureSize)
						_pixels[i] = pixel;
				}
				
				
			}
			// Runs once per row even when pixels were skipped, keeping the limits in step with
			// radY.
			if (radY < originY){
				ODX0--;
				ODX1++;
			} else if (radY >= originY){
				ODX0++;
				ODX1--;
			}
		}
	}
 	RaycastHit2D[] hit;
	private IEnumerator<float> _Loop() {
		while(true){
			if (GameController.instance.IsPlaying(true) && TimeController.Instance.turnOnFov){
				// Refill first because CreateCircle subtracts from the current alpha.
				ClearPixels();
				for (int rev = 0; rev < _revealers.Count; rev++) {
					Objects obj = _revealers[rev];
					// Revealers whose ray meets nothing on the fog layer draw nothing this tick.
					int hits = Physics2D.RaycastNonAlloc(obj.MyPosition, Vector2.down, hit, 0.15f, _fogOfWarLayer);
					if (hits > 0){
	   					// For example, with 8 pixels per unit and a 256 texture, a hit 2.5 units
	   					// right of this object maps to column 148.
	   					Vector2 translatedPos = hit[0].point - (Vector2) myTransform.position;
	   					int pixelPosX = Mathf.RoundToInt(translatedPos.x * _pixelsPerUnit + _centerPixel.x);
	  					int pixelPosY = Mathf.RoundToInt(translatedPos.y * _pixelsPerUnit + _centerPixel.y);
	  					CreateCircle(pixelPosX, pixelPosY, obj.asset.LightRadius);
					}
					
				}
				_texture.SetPixels(_pixels);
				
			
				_texture.Apply(false);
				
					
				yield return Timing.WaitForSeconds(.1f);
			}
			else
			{
				yield return Timing.WaitForSeconds(1f);
			}
		}
	}
	
	/// <summary>
	/// Each of 100 steps, 0.025 s apart, moves a deltaTime fraction of the remaining gap, so the
	/// colour approaches the target; visibility is set only after the last step.
	/// </summary>
	private IEnumerator<float> _ColorLerp(Color color, bool enable){
		int times = 0;
		while(times < 100){
			times++;
			yield return Timing.WaitForSeconds(.025f);		
			_fogOfWarColor = Color.Lerp(_fogOfWarColor, color, Time.deltaTime);
		}	
		sprite.enabled = enable;
	}
	
	public void SunSet(){
		Color color = _fogOfWarColor;
		// Only alpha changes; the fog keeps its RGB.
		color.a = .35f;
		Timing.RunCoroutine(_ColorLerp(color, true));
	}

	public void Dusk(){
		Color color = _fogOfWarColor;
		color.a = .65f;
		Timing.RunCoroutine(_ColorLerp(color, true));
	}
	
	public void Night(){
		Color color = _fogOfWarColor;
		color.a = .9f;
		Timing.RunCoroutine(_ColorLerp(color, true));
	}
	
	public void Day(){
		Color color = _fogOfWarColor;
		color.a = 0f;
		Timing.RunCoroutine(_ColorLerp(color, false));
	}
}
