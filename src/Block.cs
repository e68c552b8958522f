/*
 * Runs a single numbered tile's animations from Update: spawning grows it from zero to its rank's
 * scale, upgrading pops it to double size and eases it back, and moving eases it toward a grid
 * cell. When the tile is marked to be freed after moving, it also shrinks toward zero and calls
 * the stored callback on arrival. Default colors and character size are static and are captured
 * from the first block that wakes. LoadTheme fills the static color lookups, and it must run
 * before SetText or Init, because SetStyle reads those lookups.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
	// animation stuffs
	private float lerpFactor = 12.0f;
	
	private bool isMoving;
	public bool freeAfterMove;
	private Vector3 targetPos;
	private TextMesh textObj;
	private FreeThis freeFunc;
	
	public delegate void FreeThis(Block b,bool callback);
	
	private const float upgradeScaleFactor = 1.075f;

	private float upgradeLerpFactor = 5.0f;

	public string text = string.Empty;
	
	public GridCell parentGridCell;

	private Vector3 upgradeTargetScale = Vector3.zero;
	private Vector3 initialScale = Vector3.one;
	
	/// <summary>
	/// The first Block to wake stores these from its own material and TextMesh, and every later
	/// block reuses them for fallback colors and ResetBlock.
	/// </summary>
	static Color defaultColor;
	static bool defaultColorSet = false;

	static Color defaultTextColor;
	static bool defaultTextColorSet = false;
	
	static float defaultCharacterSize;
	static bool defaultCharacterSizeSet = false;

	private bool isSpawning;
	private bool isUpgrading;

	public static Theme currentTheme = null;
	static ColorLookup blockColorLookup;
	static ColorLookup textColorLookup;
	
	static bool LookupBlockColor = true;

	static void LoadColors(ColorLookup colors){
		blockColorLookup = colors;
	}
	public static void LoadTheme(Theme theme,int maxRank){
		currentTheme = theme;
		blockColorLookup = Theme.BuildBlockColorLookup(theme,maxRank);
		textColorLookup = Theme.BuildTextColorLookup(theme,maxRank);
	}

	void Awake(){
		textObj = this.GetComponentInChildren<TextMesh>();
		if(!defaultColorSet){
			defaultColor = this.renderer.material.color;
			defaultColorSet = true;
		}
		
		if(!defaultTextColorSet){
			defaultTextColor = textObj.color;
			defaultTextColorSet = true;
		}
		
		if(!defaultCharacterSizeSet){
			defaultCharacterSize = textObj.characterSize;
			defaultCharacterSizeSet = true;
		}
		
	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isSpawning){
			transform.localScale = Vector3.Lerp(transform.localScale,initialScale,lerpFactor*Time.deltaTime);			
		}
		if(isUpgrading){
			transform.localScale = Vector3.Lerp(transform.localScale,upgradeTargetScale,upgradeLerpFactor*Time.deltaTime);					
		}
		if(isMoving){
			transform.position = Vector3.Lerp(transform.position,targetPos,lerpFactor*Time.deltaTime);
			if(freeAfterMove){
				transform.localScale = Vector3.Lerp(transform.localScale,Vector3.zero,lerpFactor*Time.deltaTime);				
			}
			// Lerp never reaches its target exactly, so movement stops within 0.1 world units, and
			// the free callback fires once, with true.
			if((transform.position-targetPos).magnitude < 0.1f){
				isMoving = false;
				if(freeAfterMove){
					freeFunc (this,true);
				}
			}
		}

	}
	
	
	void OnEnable(){
		isSpawning = true;
		transform.localScale = Vector3.zero;
	}
	
	public void Init(GridCell parentCell,int x,int y,int value){
		parentGridCell = parentCell;
		// The rank is log base 2 of the value, so 2048 gives rank 11 and a scale of about 2.22.
		initialScale = BlockScale((int)Mathf.Log(value,2));
		upgradeTargetScale = initialScale;
		SetXY (x,y,parentGridCell.parentGrid);
		SetText(value.ToString());
		freeAfterMove = false;
	}
	public void MoveTo(int x,int y,Grid grid,bool destroyOnArrival){
		targetPos = grid.GridToWorld(x,y,transform.position.z);
		isMoving = true;
		// Snapping any spawn or upgrade scale here keeps those lerps from fighting the shrink
		// toward zero that freeAfterMove adds.
		if(isSpawning){
			isSpawning = false;
			transform.localScale = initialScale;
		}
		if(isUpgrading){
			isUpgrading = false;
			transform.localScale = upgradeTargetScale;
		}
	}
	public void Upgrade(int value){
		
		if(isSpawning){
			
			isSpawning = false;
			transform.localScale = initialScale;
		}
		// A second upgrade during the pop restarts it from double the previous target and raises
		// the target one more 1.075 step.
		if(isUpgrading){
			
			transform.localScale = upgradeTargetScale*2;
			upgradeTargetScale *= upgradeScaleFactor;
		}
		else{
			isUpgrading = true;
			upgradeTargetScale = transform.localScale * upgradeScaleFactor;
			transform.localScale = transform.localScale * 2;
		}
		SetText (value.ToString());
	}
	
	public Vector3 BlockScale(int rank){
		// Each rank adds 7.5% to the size: rank 1 is 1.075, and rank 11 is about 2.22.
		return Vector3.one * Mathf.Pow(upgradeScaleFactor,rank);
	}
	
	public Color TextColor(int rank){
		if(LookupBlockColor){
			return textColorLookup.Get(rank);
		}
		else{
			if(rank == 1){
				return defaultTextColor;
			}
			else{
				// The fallback text color is derived from the block color one rank below.
				Color bColor = BlockColor(rank-1);
				return new Color(1.0f-bColor.r+(rank*0.03f),bColor.g,1.0f-bColor.b*Mathf.Pow(0.8f,rank-1));
			}
		}
	}
	
	public Color BlockColor(int rank){
		if(LookupBlockColor){
			return blockColorLookup.Get(rank);
		}else{
			if(rank == 1){
				return defaultColor;
			}
			else{
				return new Color(defaultColor.r,defaultColor.g*Mathf.Pow (1.15f,rank-1),defaultColor.b*Mathf.Pow(1.1f,rank-1));
			}
		}
		
	}
	
	public void SetText(string text){
		textObj.text = text;
		// Each extra digit takes a seventh off the size, so "2048" gets 4/7 of the default.
		textObj.characterSize = defaultCharacterSize-(defaultCharacterSize*(text.Length-1))/7;
		// The text must parse as an integer, because Convert.ToInt32 throws FormatException
		// otherwise.
		int v = System.Convert.ToInt32(text);
		int rank = (int)Mathf.Log (v,2);
		SetStyle(rank);
	}
	public void SetStyle(int rank){
		// The spawn and upgrade animations take the block to its rank's scale themselves.
		if(!isSpawning && !isUpgrading)
			transform.localScale = BlockScale (rank);
		// This reads the static lookup directly, so LoadTheme must already have filled it.
		renderer.material.color = blockColorLookup.Get(rank);
		textObj.color = TextColor(rank);
	}
	public void SetXY(int x,int y,Grid grid){
		transform.position = grid.GridToWorld(x,y,transform.position.z);
	}
	
	public void ResetBlock(){
		transform.localScale = Vector3.one;
		targetPos = transform.position;
		freeAfterMove = false;
		// Clearing the callback here means a reused block carries no pending free.
		freeFunc = null;
		isMoving = false;
		isSpawning = false;
		isUpgrading = false;
		renderer.material.color = defaultColor;
		textObj.color = defaultTextColor;
	}
	
	public void FreeAfterMove(FreeThis freeFunc){
		this.freeFunc = freeFunc;
		freeAfterMove = true;
	}
}
