/*
 * Serves battle visual effects: it prepares prefab references on Awake, spawns effects by index or
 * by resource name, and tints gem-match particles. It also shakes the board by a static boost
 * level and runs desaturate/fill blend tweens on renderers. Blood hits are pooled by attack kind
 * and by whether the target is the opponent (world-space objects) or not (UI versions). A pooled
 * object is flagged busy while its coroutine shows it, then hidden and parented back under the
 * manager for reuse. SetBoostLevel must run before the boost-indexed lookups, because BoostLevel
 * picks the font size, damage label and gem-match prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using MisaFen;
using Object = UnityEngine.Object;
	/// <summary>
	/// Inspector entry pairing a shoot effect prefab with a flag for flipping it for the second
	/// player.
	/// </summary>
	[Serializable]
	public class ShootVFX_List
	{
		public bool flipForP2;
		public GameObject ShootVFX;
	}
	
	/// <summary>
	/// Tween settings for ImpactDesatCo: shader ratios and a fill colour applied at once, then a
	/// blend value eased from StartBlend to EndBlend over TransitionTime seconds.
	/// </summary>
	[Serializable]
	public class DesatFillSet
	{
		public float StartBlend;
		public float DesatRatio = 0.5f;
		public float FillRatio = 0.5f;
		public Color FillColor = Color.white;
		public float TransitionTime = 0.5f;
		public iTween.EaseType EaseType = iTween.EaseType.easeOutQuad;
		public float EndBlend = 1.0f;
	}

	/// <summary>
	/// Inspector entry tying a P1_VFX_Enum value to an effect prefab, with a fixed-position flag.
	/// </summary>
	[Serializable]
	public class P1_VFX_UI {
		
		public P1_VFX_Enum p1_vfx_enum;
		public bool fixedPosition;
		public GameObject vfxPrefab;
		
		/// <summary>
		/// Replaces the assigned prefab with whatever the prefab manager's FixPrefab returns.
		/// </summary>
		protected void Awake()
		{
			vfxPrefab =
				LORNETIASingleton<LORNETIAPrefabManager>
					.Instance
					.FixPrefab(vfxPrefab, false) as GameObject;
		}
	}
	
	public class VFXManager : Singleton<VFXManager>
	{
		public P1_VFX_UI[] vfx_P1_list = null;
		public GameObject[] vfx_list = null;
		public GameObject vfx_damage_label = null;
		
		[SerializeField]
		AudioMixer masterMixer;
		
		[Header("--GemBreak Colorize")]
		public Color[] GemFXColors;
		
		[Header("--Boost Level Variations")]
		public GameObject[] CharacterDamageLabels;
		public int[] TextSizeBoostLevel;
		public GameObject[] GemMatchPrefabs;
		public Sprite[] GemMatchSprites;
		
		/// <summary>
		/// Static, so it is shared by every caller: 0 means the damage dropped, 1 is neutral and 2
		/// means it was boosted. Arrays indexed by it need at least three entries.
		/// </summary>
		public static int BoostLevel;

		/// <summary>
		/// Every prefab reference below is swapped for the FixPrefab result before any spawn method
		/// uses it.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// When assets come from bundles, the downloader's mixer replaces the serialized one,
			// but only if the downloader has one.
			if(Application.isPlaying && LORNETIASingleton<LORNETIAResourceManager>.Instance.IsUsingAssetBundles()) {

				if(WPAssetBundleDownloader.Instance.masterMixer != null) {
					masterMixer = WPAssetBundleDownloader.Instance.masterMixer;
				}
			}

			for (int i=0;i<vfx_list.Length;i++)
			{
				vfx_list[i] =
					LORNETIAPrefabManager
						.Instance
						.FixPrefab(vfx_list[i], true) as GameObject;
			}
			
			vfx_damage_label =
				LORNETIAPrefabManager.Instance.FixPrefab(vfx_damage_label, true) as GameObject;

			for (int i=0;i<CharacterDamageLabels.Length;i++)
			{
				CharacterDamageLabels[i] =
					LORNETIAPrefabManager.Instance.FixPrefab(CharacterDamageLabels[i], true) as GameObject;
			}
			for (int i=0;i<GemMatchPrefabs.Length;i++)
			{
				GemMatchPrefabs[i] =
					LORNETIAPrefabManager.Instance.FixPrefab(GemMatchPrefabs[i], true) as GameObject;
			}
			
			//Blood VFX
			BloodVFX = LORNETIAPrefabManager.Instance.FixPrefab(BloodVFX, false) as GameObject;
			BloodVFXSword = LORNETIAPrefabManager.Instance.FixPrefab(BloodVFXSword, false) as GameObject;
			BloodVFXArrow = LORNETIAPrefabManager.Instance.FixPrefab(BloodVFXArrow, false) as GameObject;
			BloodVFXExplosion = LORNETIAPrefabManager.Instance.FixPrefab(BloodVFXExplosion, false) as GameObject;
			
			//Blood VFX on UI
			BloodVFXUI = LORNETIAPrefabManager.Instance.FixPrefab(BloodVFXUI, false) as GameObject;
			BloodVFXUISword = LORNETIAPrefabManager.Instance.FixPrefab(BloodVFXUISword, false) as GameObject;
			BloodVFXUIArrow = LORNETIAPrefabManager.Instance.FixPrefab(BloodVFXUIArrow, false) as GameObject;
			BloodVFXUIExplosion = LORNETIAPrefabManager.Instance.FixPrefab(BloodVFXUIExplosion, false) as GameObject;
		}
		
		/// <summary>
		/// Indexes by the current static level with no range check, so TextSizeBoostLevel must
		/// cover every level SetBoostLevel can set.
		/// </summary>
		public int GetBoostLevelFontSize()
		{
			return this.TextSizeBoostLevel[VFXManager.BoostLevel];
		}
		
		public GameObject GetBoostLevelDamageLabel(int _boostLevel = -1)
		{
			if (_boostLevel < 0)
			{
				_boostLevel = VFXManager.BoostLevel;
			}
			else
			{
				// An explicit level is clamped to the last label; with three labels, a request for
				// 5 returns index 2. A negative argument uses the shared BoostLevel instead.
				_boostLevel = Mathf.Min(_boostLevel, CharacterDamageLabels.Length-1);
			}
			return this.CharacterDamageLabels[_boostLevel];

		}

		/// <summary>
		/// Resets to neutral first, so a call without arguments, or with equal damages, leaves
		/// level 1.
		/// </summary>
		public void SetBoostLevel(int _baseDamage = -1, int _boostedDamage = -1)
		{
			VFXManager.BoostLevel = 1;
			if (_baseDamage == -1)
				return;

			// Only the sign of the difference matters: base 10 and boosted 15 gives level 2, and
			// base 10 and boosted 7 gives level 0.
			if ((_boostedDamage - _baseDamage) > 0)
			{
				VFXManager.BoostLevel = 2;//GemType || Boost
			} else if ((_boostedDamage - _baseDamage) < 0) {
				
				VFXManager.BoostLevel = 0;//GemType || NonBoost
			}
		}
		
		/// <summary>
		/// Sprite order follows the shared sprite holder's gem index, not the GemType declaration
		/// order.
		/// </summary>
		public Sprite GetGemMatchSprite(GemType _type) {
			
			int index = SharedSpritesHolder.Instance.GetGemTypeIndex(_type);
			Sprite GemFXSprite = GemMatchSprites[index];
			
			return GemFXSprite;
			
		}

		public Color GetGemColor(GemType _type)
		{
			return SharedSpritesHolder.Instance.GetGemColor(_type);
		}

		/// <summary>
		/// Spawns the gem-match prefab for the current boost level on the particle canvas and puts
		/// the gem sprite on its first child Image. It shakes the board by that level and tints its
		/// GemColor particles. The returned object is the caller's to manage.
		/// </summary>
		public GameObject BoostLevelGemMatch(GemType _type) {
			
			Sprite GemFXSprite = GetGemMatchSprite(_type);
				
			Color GemFXColor = SharedSpritesHolder.Instance.GetGemColor(_type);
			
			GameObject VFXObj = ParticleCanvasController.Instance.SpawnVFX(GemMatchPrefabs[VFXManager.BoostLevel], null);
				
			Image GFX = VFXObj.GetComponentInChildren<Image>();
			GFX.sprite = GemFXSprite;

			// At level 0 the shake amplitude is zero, so a dropped-damage match does not move the
			// board.
			ShakeBoard(VFXManager.BoostLevel);
			
			SetColorOnParticle(VFXObj, _type);
			
			return (VFXObj);
		
		}

		/// <summary>
		/// Includes inactive children so that particles which are not yet enabled are tinted too.
		/// </summary>
		public void SetColorOnParticle(GameObject _fxObj, GemType _type) {
			
			var allParticles = _fxObj.GetComponentsInChildren<ParticleSystem>(true);
			var tgtColor = GetGemFXColor(_type);
			foreach(var par in allParticles) {
				// Only particle systems named with the GemColor prefix take the gem colour; the
				// rest keep their authored colour.
				if(par.gameObject.name.StartsWith("GemColor"))
				{
					var main = par.main;
					main.startColor = tgtColor;
				}
			}
		}

		public Color GetGemFXColor( GemType gemType )
		{
			// Maps the gem to its position among the enum's values, which is the index into
			// GemFXColors.
			int enumIndex = Array.IndexOf(Enum.GetValues(typeof(GemType)), gemType);
			return GetGemFXColor(enumIndex);
		}

		public Color GetGemFXColor(int _n)
		{
			// Indices past the configured colours fall back to white rather than throwing.
			if (_n < this.GemFXColors.Length)
			{
				return this.GemFXColors[_n];
			}
			return Color.white;
		}

		public void ShakeBoard(int _boostLevel)
		{
			var go = PZGameBoard.Instance.gameObject;
			// Amplitude grows linearly with the level on all three axes; with ShakeAmt 1 and level
			// 2 the board shakes by (2,2,2) for ShakeTime seconds.
			iTween.ShakePosition(go, Vector3.one * ShakeAmt * (_boostLevel), ShakeTime);
		}
		
		/// <summary>
		/// Returns null instead of throwing when the index is beyond the list or the slot is empty.
		/// </summary>
		public GameObject PlayVFX(int index, Vector3 pos, Quaternion rotation)
		{
			GameObject ret;
			if (this.vfx_list.Length > index)
			{
				if (this.vfx_list[index] != null)
				{
					ret =
						Instantiate(this.vfx_list[index], pos,
							rotation) as GameObject;
				}
				else
				{
					ret = null;
				}
			}
			else
			{
				ret = null;
			}
			return ret;
		}
		
		public GameObject PlayVFX(string vfx_name, Vector3 pos, Quaternion rotation)
		{
			GameObject ret = null;
			// Loads by path under VFX/ on every call and returns null when no such resource
			// exists.
			var prefab =
				LORNETIASingleton<LORNETIAResourceManager>
					.Instance
					.LoadResource("VFX/" + vfx_name) as GameObject;

			if (prefab != null)
			{
				ret = Instantiate(prefab, pos, rotation) as GameObject;
			}
			prefab = null;

			return ret;
		}
		
		[Header("--MM DesatFillSet")]
		public DesatFillSet HRSet;
		public DesatFillSet DefeatSet;
		public DesatFillSet DefeatBackgroundSet;
		
		/// <summary>
		/// Writes the set's ratios and fill colour onto each matching material, then tweens the
		/// blend value. With no set given, it uses defaults but blends from 1 down to 0.
		/// </summary>
		public void ImpactDesatCo(DesatFillSet _desatSet, GameObject _targetObj, bool _isCharacter = false)
		{
			DesatFillSet set = _desatSet;
			if (set == null)
			{
				set = new DesatFillSet();
				set.StartBlend = 1f;
				set.EndBlend = 0f;
			}

			var originalRenderers = _targetObj.GetComponentsInChildren<Renderer>();
			var renderers = new List<Renderer>();

			foreach(var r in originalRenderers)
			{
				// For a character, only skinned meshes are affected, so attached props and effects
				// keep their look.
				if(_isCharacter && !(r is SkinnedMeshRenderer))
					continue;

				renderers.Add(r);
			}

			foreach (var r in renderers)
			{
				if( r is SkinnedMeshRenderer || r is MeshRenderer ) {

					// Each property is written only if the material's shader declares it, so
					// renderers with other shaders are left alone.
					if (r.material.HasProperty("_DesatRatio")) {
						r.material.SetFloat("_DesatRatio", set.DesatRatio);
					}
					if (r.material.HasProperty("_FillRatio")) {
						r.material.SetFloat("_FillRatio", set.FillRatio);
					}
					if (r.material.HasProperty("_FillColor")) {
						r.material.SetColor("_FillColor", set.FillColor);
					}

				}
			}
			float transitionTime = set.TransitionTime;
			// The tween runs on the manager for backgrounds and on the target for characters.
			// iTween sends the eased value each update to the method of that name on the object.
			GameObject iTweenObj = (!_isCharacter) ? base.gameObject : _targetObj;
			string methodName = (!_isCharacter) ? "ApplyBlendBG" : "ApplyBlendChar";

			iTween.ValueTo( iTweenObj, iTween.Hash(new object[]
			{
				"from", set.StartBlend,
				"to", set.EndBlend,
				"time", transitionTime,
				"easeType", set.EaseType,
				"onupdate", methodName
			}));
		}

		public float ShakeAmt = 1f;
		public float ShakeTime = 0.3f;

		[Header("--")]
		public float DelayAfterDefeat = 2f;

		[Header("--ATL Blood Effect")]
		public GameObject BloodVFX; //gun
		public GameObject BloodVFXSword;
		public GameObject BloodVFXArrow;
		public GameObject BloodVFXExplosion;
		
		//VFX when playing on UI
		public GameObject BloodVFXUI;
		public GameObject BloodVFXUISword;
		public GameObject BloodVFXUIArrow;
		public GameObject BloodVFXUIExplosion;

		/// <summary>
		/// One reuse pool per attack kind and per target side; trackers are never removed, so each
		/// pool grows to the peak number of overlapping hits.
		/// </summary>
		private List<BloodPlayingTracker> mBloods = new List<BloodPlayingTracker>();
		private List<BloodPlayingTracker> mBloodsSword = new List<BloodPlayingTracker>();
		private List<BloodPlayingTracker> mBloodsArrow = new List<BloodPlayingTracker>();
		private List<BloodPlayingTracker> mBloodsExplosion = new List<BloodPlayingTracker>();
		private List<BloodPlayingTracker> mBloodsUI = new List<BloodPlayingTracker>();
		private List<BloodPlayingTracker> mBloodsUISword = new List<BloodPlayingTracker>();
		private List<BloodPlayingTracker> mBloodsUIArrow = new List<BloodPlayingTracker>();
		private List<BloodPlayingTracker> mBloodsUIExplosion = new List<BloodPlayingTracker>();

		[Header("--ATL Status Effect")]
		public GameObject StunVFX;

		/// <summary>
		/// Marks whether a pooled blood object is currently being shown, so GetAvailableBlood can
		/// hand it out again.
		/// </summary>
		private class BloodPlayingTracker
		{
			public bool isPlaying;
			public GameObject BloodObj;
			
			public BloodPlayingTracker(GameObject _obj)
			{
				BloodObj = _obj;
			}
		}
		
		/// <summary>
		/// Arrow blood objects that have ever been parented to a model spine; the Contains check
		/// keeps each object in the list once.
		/// </summary>
		public List<GameObject> parentedBloods = new List<GameObject>();

		public void PlayBlood(WrestlerModel _targetModel, AttackEffectType _effectType)
		{
			BloodPlayingTracker tracker = GetAvailableBlood(_targetModel.Player.Type, _effectType);
			StartCoroutine(PlayBloodCo(_targetModel, tracker));
		}

		/// <summary>
		/// Shows a pooled blood object at a random damage point on the model for 1.8 seconds, then
		/// hides it, parents it back under the manager and frees the tracker. A tracker without an
		/// object is just marked busy and then freed at once.
		/// </summary>
		private IEnumerator PlayBloodCo(WrestlerModel _model, BloodPlayingTracker _tracker)
		{
			bool isArrow = false;
			if (_tracker.BloodObj)
				isArrow = _tracker.BloodObj.name.Contains("Arrow");

			_tracker.isPlaying = true;
			var newBloodPos = _model.GetRandomDamageSpawnPosition();
			if (_tracker.BloodObj != null)
			{
				_tracker.BloodObj.transform.position = newBloodPos;
				_tracker.BloodObj.SetActive(true);

				//for arrow: attach it to the target body
				if (isArrow)
				{
					Transform t = _tracker.BloodObj.transform;
					//get point in space
					Vector3 q = _model.transform.TransformPoint(new Vector3(0,1.8f,2));

					//rotate arrow
					var directionToArrow = (q - _model.spine2.transform.position);
					// Slerp with a factor of 1 yields newRot exactly, so the arrow points from
					// spine2 toward a point 1.8 up and 2 forward in the model's local space.
					var newRot = Quaternion.LookRotation(directionToArrow.normalized);
					t.rotation = Quaternion.Slerp(t.rotation, newRot, 1f);
					// The extra local rotation is added after aiming, so it is applied on top of
					// the look rotation.
					t.localEulerAngles += new Vector3(90, 0f, 90f);
					
					// Parenting to spine2 makes the arrow follow the body's animation for as long
					// as it stays visible.
					t.SetParent(_model.spine2.transform);

					if (!parentedBloods.Contains(_tracker.BloodObj))
					{
						parentedBloods.Add(_tracker.BloodObj);
					}
				}
				
				yield return new WaitForSeconds(1.8f);
				_tracker.BloodObj.SetActive(false);
				// Reparenting after hiding returns an arrow that was attached to a spine to the
				// manager, ready for the next hit.
				_tracker.BloodObj.transform.parent = this.transform;
			}
			_tracker.isPlaying = false;
		}
		
		
		public void PlayBlood(HUDCharacterUIController _portrait, AttackEffectType _effectType)
		{
			BloodPlayingTracker tracker = GetAvailableBlood(_portrait.mPlayer.Type, _effectType);
			
			StartCoroutine(PlayBloodUICo(_portrait, tracker));
		}
		
		/// <summary>
		/// Moves the pooled UI blood object to the portrait's hit point, puts it on the particle
		/// canvas and its layer so the UI camera draws it, and shows it for 1.2 seconds. Afterwards
		/// it is parented back under the manager.
		/// </summary>
		private IEnumerator PlayBloodUICo( HUDCharacterUIController _portrait, BloodPlayingTracker _tracker ) {
			_tracker.isPlaying = true;
			_tracker.BloodObj.transform.position = _portrait.HitEffectSpawnPos.position;
			_tracker.BloodObj.transform.SetParent( ParticleCanvasController.Instance.transform );
			_tracker.BloodObj.ChangeLayer( ParticleCanvasController.Instance.gameObject.layer );
			_tracker.BloodObj.SetActive(true);
			yield return new WaitForSeconds( 1.2f );
			_tracker.BloodObj.SetActive(false);
			_tracker.isPlaying = false;            
			_tracker.BloodObj.transform.SetParent( transform );
		}

		/// <summary>
		/// A target that is not the opponent gets the UI prefab and pool; the opponent gets the
		/// world-space ones.
		/// </summary>
		private BloodPlayingTracker GetAvailableBlood(PlayerType _targetType, AttackEffectType attackEffectType)
		{
			List<BloodPlayingTracker> listToSearch = null;
			GameObject bloodObjPref = null;
			
			switch (attackEffectType)
			{
				case AttackEffectType.SwordSlash:
					listToSearch = (_targetType != PlayerType.Opponent ? mBloodsUISword : mBloodsSword);
					bloodObjPref = (_targetType != PlayerType.Opponent ? BloodVFXUISword : BloodVFXSword);
					break;
				case AttackEffectType.GunFire:
				// GunFire and any unlisted attack type share the gun pool.
				default:
					listToSearch = (_targetType != PlayerType.Opponent ? mBloodsUI : mBloods);
					bloodObjPref = (_targetType != PlayerType.Opponent ? BloodVFXUI : BloodVFX);
					break;
				case AttackEffectType.Arrow:
					listToSearch = (_targetType != PlayerType.Opponent ? mBloodsUIArrow : mBloodsArrow);
					bloodObjPref = (_targetType != PlayerType.Opponent ? BloodVFXUIArrow : BloodVFXArrow);
					break;
				case AttackEffectType.Explosion:
					listToSearch = (_targetType != PlayerType.Opponent ? mBloodsUIExplosion : mBloodsExplosion);
					bloodObjPref = (_targetType != PlayerType.Opponent ? BloodVFXUIExplosion : BloodVFXExplosion);
					break;
			}
			
			if (listToSearch == null ) {
				return null;	
			}
			
			// Reuses the first idle tracker. Only when every one is busy is a new copy of the
			// prefab made as a child of the manager and added to the pool.
			var avail = listToSearch.Find( m => (m.isPlaying == false) );
			if (avail == null)
			{
				var newObject = UnityExtensions.InstantiateAsChild(transform, bloodObjPref);
				var tracker = new BloodPlayingTracker(newObject);
				listToSearch.Add(tracker);
				return tracker;
			}
			return avail;
		}
		
		
		/// <summary>
		/// Only the user's objects change layer; the layer name is BattleIntro_Cam followed by
		/// playerIndex plus one, so index 0 gives BattleIntro_Cam1.
		/// </summary>
		public void SetCamLayerMask(GameObject obj, PlayerState player, int playerIndex)
		{
			if (player.Type == PlayerType.User)
			{
				int camIndex = playerIndex + 1;
	
				obj.ChangeLayer(LayerMask.NameToLayer("BattleIntro_Cam" + camIndex));
			}
		}
	}
