/*
 * Shows a guardian's 3D model in a full-screen viewer with its level, name, rarity cover, grade
 * star and class icon. Enabling the component swaps the current main camera for the lobby's
 * camera, and disabling swaps them back, so the two must run in pairs. Show stores the guardian
 * and its index, opens the window and asks LobbySceneLogic to display the model. The left and
 * right buttons step through the guardian select UI's mGuardianIndexs with wraparound, and Refresh
 * reloads the model and labels. Scaling helpers keep the model's scale between mMinSize and
 * mMaxSize.
 */
namespace Torvaria
{
	using U = Torvaria.Utility;
	using static Fensanix.ANewGDR;

	public class GuardianShowModelUI : UnityEngine.MonoBehaviour 
	{
	    private UnityEngine.Vector3 mPrevPos = new UnityEngine.Vector3();

		/// <summary>
		/// Default scale bounds; SetSize(float, float) replaces them.
		/// </summary>
		private float mMaxSize = 4f;
		private float mMinSize = 2.5f;
		public float mRotSpeed = 1f;
		public float mZoomSpeed = 1f;
		public float mForceMultiplier = 1.0f;
		public UnityEngine.GameObject mWindow;
	    public UnityEngine.Transform mModelPos;
	    public UILabel mLv;
	    public UILabel mName;
	    public UISprite mRarityCover;
	    public UnityEngine.GameObject mStarGrid;
	    public UISprite mClass;
	    public UILabel mClassName;
	    public UnityEngine.Vector2 camDist;

		private UnityEngine.Camera mCharCam;
		private Servant		mGuardian;
		private UnityEngine.GameObject	mGuardianObj;

		private bool			IsSizeUp;
		private bool			IsRotation;
		private bool			IsChagneAni;
		private float			mAniTime;
		private float			mAniChangeTime;

		private UnityEngine.Vector3 mPerCamPos;
		private UnityEngine.Quaternion mPerCamRot;
		UnityEngine.GameObject mPickedCharacter;

		private int mIndex;
		private bool IsRight;
		private bool IsCameraMove;
		
		private UnityEngine.GameObject prevMainCam;

		private void Start()
		{
		}
		
		protected virtual void OnEnable ()
		{
			// The camera active at enable time is remembered so OnDisable can turn it back on;
			// OnDisable relies on this having run.
			prevMainCam = UnityEngine.Camera.main.gameObject;
			prevMainCam.SetActive(false);
			LobbySceneLogic.Inst.cameraInfo.cam.SetActive(true);
		}
		
		protected virtual void OnDisable ()
		{
			LobbySceneLogic.Inst.cameraInfo.cam.SetActive(false);
			prevMainCam.SetActive(true);
			prevMainCam = null;
		}
		
		public void OnClickRight()
		{
			GuardianRight();
		}
		
		private void GuardianRight()
		{
			mIndex++;
			
			// With five entries, index 4 steps to 5 and wraps to 0.
			if(mIndex >= LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianIndexs.Length)
			{
				mIndex = 0;
			}

			Refresh();
		}
		
		public void OnClickLeft()
		{
			GuardianLeft();
		}
		private void GuardianLeft()
		{
			mIndex--;
			
			// Index 0 steps to -1 and wraps to the last entry.
			if(mIndex < 0)
			{
				mIndex = LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianIndexs.Length - 1;
			}

			Refresh();
		}
		
		
		public void Refresh()
		{
			// The shown model is cleared before the guardian at the new index is displayed.
			LobbySceneLogic.Inst.ClearShowGuardian();

            // An index of -1 keeps the current mGuardian instead of looking one up.
            if (mIndex > -1)
            {
                mGuardian = References._GamerData.GetServantByTableID(LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianIndexs[mIndex]);
            }

			SetModel();
			
			mLv.text = "Lv." + mGuardian.level.ToString();
			SetName();
			SetStar();
			SetClass();
		}
		
		private void SetSize(float _deltaMagnitudeDiff)
		{
	      // The pinch delta is negated and scaled by frame time and mZoomSpeed, so a positive
	      // difference shrinks the model.
	      float deltaMagnitudeDiff = -(_deltaMagnitudeDiff * UnityEngine.Time.deltaTime * mZoomSpeed);

			// Scale changes only while the current x scale is within bounds, and the result is
			// clamped to the bounds. For example, 3.9 plus 0.3 gives 4.2, which is set to 4.
			if(mGuardianObj.transform.localScale.x <= mMaxSize && mGuardianObj.transform.localScale.x >= mMinSize)
			{
				UnityEngine.Vector3 result = mGuardianObj.transform.localScale;
				result += new UnityEngine.Vector3(deltaMagnitudeDiff, deltaMagnitudeDiff, deltaMagnitudeDiff);

				if(result.x > mMaxSize)
				{
					mGuardianObj.transform.localScale = new UnityEngine.Vector3(mMaxSize, mMaxSize, mMaxSize);
				}
				else if(result.x < mMinSize)
				{
					mGuardianObj.transform.localScale = new UnityEngine.Vector3(mMinSize, mMinSize, mMinSize);
				}
				else
				{
					mGuardianObj.transform.localScale = result;
				}
			}
			
			SingletonBase<DebugLog>.instance.DebugLogPlus(deltaMagnitudeDiff.ToString());
		}
		
		public void Show(Servant _Guardian, int _Index)
		{
			mIndex = _Index;
			mGuardian = _Guardian;
			mWindow.gameObject.SetActive(true);
			
			SetCarmera();
			SetModel();
			
			mLv.text = "Lv." + mGuardian.level.ToString();
			SetName ();
			SetStar();
			SetClass();
		}

		public void SetModel ()
		{
			// LobbySceneLogic returns the model's animation time; a positive value sets
			// IsChagneAni.
			mAniTime = LobbySceneLogic.Inst.ShowGuardian (mGuardian);
			
			if(mAniTime <= 0f)
			{
				IsChagneAni = false;
			}
			else
			{
				IsChagneAni = true;
			}
		}

		public void SetCarmera ()
		{
		}
	
		public void SetName()
		{
			AData data = mGuardian.GetCharacterTableData();
			
			AData raritytd= mGuardian.GetServantRarityTableData();
			int plusValue = raritytd.GetValueInt(ServantRarityTableKey.rarity_level);
			mName.text = StringTable.GetCharacterText(mGuardian.tableID, CharacterTableKey.character_name, data) + ((plusValue > 0) ? " +" + plusValue.ToString() : string.Empty);
			// The cover sprite name is "rarity" plus the rarity id; id 3 gives "rarity3".
			mRarityCover.spriteName = "rarity" + mGuardian.rarityId;
		}

		public void SetStar()
		{
			// Runs only while the grid is active. It hides every star child, then shows the child
			// at grade-1, so grade 1 shows child 0.
			if(mStarGrid.gameObject.activeSelf)
			{
				foreach(UnityEngine.Transform starObj in mStarGrid.transform)
				{
					starObj.gameObject.SetActive(false);
				}
				
				mStarGrid.transform.GetChild(mGuardian.grade - 1).gameObject.SetActive(true);
			}
		}
		
		public void SetClass()
		{
			int type = ServantTable.GetTypeByClassType(mGuardian.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type));
			
			// Class types 1, 2 and 3 map to tanker, dealer and supporter; any other value leaves
			// the icon and label unchanged.
			if(type == 1)
			{
				mClass.spriteName = Define.SpriteName.ServantType1;
				mClassName.text = StringTable.Get("$$Tanker");
			}
			else if(type == 2)
			{
				mClass.spriteName = Define.SpriteName.ServantType2;
				mClassName.text = StringTable.Get("$$Dealer");
			}
			else if(type == 3)
			{
				mClass.spriteName = Define.SpriteName.ServantType3;
				mClassName.text = StringTable.Get("$$Supporter");
			}
		}
		
		/// <summary>
		/// Builds the model prefab under mModelPos playing the lobby idle animation. It applies any
		/// visual changer and initializes the timeline animator, or logs a warning when there is
		/// none. The model starts at mMinSize on the "TransparentFX" layer.
		/// </summary>
		private void CreateGuardian(Servant _Guardian)
		{
			mGuardian = _Guardian;
			mWindow.gameObject.SetActive(true);
			
			string idleAni = Define.AnimName.LobbyIdle;
			string showAni = Define.AnimName.ShopCard;
			UnityEngine.GameObject clone = ActionAgentHelper.CreatePrefabIP(mGuardian.GetCharacterTableData(), mModelPos, idleAni);
			
			var visualChanger = clone.GetComponent<AgentVisualChanger>();
			if(visualChanger != null)
			{
				visualChanger.Do(_Guardian.tableID, clone);
			}
			

			TimeLineAnimator animator = clone.GetComponent<TimeLineAnimator>();
			if(animator != null)
			{
				animator.Init(mGuardian.GetCharacterTableData());
			}
			else
			{
				UnityEngine.Debug.LogWarning("No time line animator!!! ID: " + _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.id));		
			}

			float height = clone.collider.bounds.size.y;

			// Starting at mMinSize keeps the model inside the range that SetSize(float) checks.
			clone.transform.localScale = new UnityEngine.Vector3(mMinSize, mMinSize,mMinSize);
			
			mGuardianObj = clone;
			
			References.ChangeLayersRecursively(mGuardianObj.transform, "TransparentFX");
		}
		
		public void SetSize(float _Min, float _Max)
		{
			mMinSize = _Min;
			mMaxSize = _Max;
		}
		
		public void Hide()
		{
			if(mCharCam != null)
			{
				mCharCam.transform.localPosition = mPerCamPos;
				mCharCam.transform.localRotation = mPerCamRot;
			}
			
			// The guardian and index are handed back so LobbySceneLogic can clear that shown
			// model.
			LobbySceneLogic.Inst.ClearShowGuardian(mGuardian, mIndex);
			mWindow.gameObject.SetActive(false);
		}
		
		public void UIClose()
		{
			Hide();
		}

		private void ReleaseGameObjects()
		{
			// Returns early when mModelPos has no children; otherwise each child is detached,
			// deactivated and destroyed.
			if (mModelPos.childCount==0)
			{
				return;
			}
			foreach (UnityEngine.Transform child in mModelPos)
			{
				child.parent = null;
				child.gameObject.SetActive(false);
				UnityEngine.GameObject.Destroy(child.gameObject);
			}
		}
	}
}
