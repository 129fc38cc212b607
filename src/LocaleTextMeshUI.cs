using System;

using UnityEngine;
using TMPro;

/// <summary>
/// Localisation class for UI TextMesh text, can auto update text based on locale system.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
[ExecuteInEditMode]
public class LocaleTextMeshUI : LocaleTextUIBase<LocaleTextMeshUI.LanguageInfo>
{
	/// <summary>
	/// Per-language overrides for TMP text: a curve to bend the line along, its strength, and a
	/// position offset on top of the base size multiplier.
	/// </summary>
	[Serializable]
	public class LanguageInfo : LanguageInfoBase
	{
		public AnimationCurve vertexCurve = new AnimationCurve();
		public float curveScale = 1;

		public Vector3 positionOffset = Vector3.zero;

		/// <summary>
		/// Equal only when the base fields match and the other entry is also this type with the
		/// same curve, scale and offset.
		/// </summary>
		public override bool Equals(LanguageInfoBase otherBase, bool ignoreLanguage)
		{
			if (!base.Equals(otherBase, ignoreLanguage))
				return false;

			LanguageInfo other = otherBase as LanguageInfo;
			if (other == null)
				return false;

			if (!vertexCurve.Equals(other.vertexCurve))
				return false;
			
			if (curveScale != other.curveScale)
				return false;

			if (positionOffset != other.positionOffset)
				return false;

			return true;
		}
	}

	/* Data is not stored as LocManager.LanguageStrings because this class split strings.
	 * This manages languages and info seperately.
	 */

	[SerializeField] private LanguageInfo[] info = null;
	public bool enablePositionOffset = false;

	public bool doNotLocalise = false;

    // store the local position of the prefab to calculate position offset per language
    [HideInInspector][SerializeField]
	protected Vector3 prevLocalPosition = Vector3.zero;

    // store the original font of the prefab
	[HideInInspector][SerializeField]
    private TMP_FontAsset prevFont;

	public TMP_Text text { get; private set; }

	UTimer refreshMeshTimer = null;

	// can only subscribe to refresh when playing
	private bool CanSubToRefresh { get { return Application.isPlaying && LocNotifier.instance != null; } }

	public override void Init()
	{
		if(this.initialised)
		{
			return;
		}
		
		base.Init();
		
		if(Application.isPlaying)
		{
			// RefreshMesh reruns every 1/30 s for up to maxLoops loops. OnEnable resets the timer,
			// so each enable bends the mesh again for that window.
			refreshMeshTimer = new UTimer(1f / 30f);
			refreshMeshTimer.autoLoop = true;
			refreshMeshTimer.onComplete += () =>
			{
				this.RefreshMesh();
			};
			refreshMeshTimer.maxLoops = 3;
			refreshMeshTimer.Start();
		}
	}

	protected override void OnEnable()
	{
		text = GetComponent<TMP_Text>();

		// cache the original scale, font, localise pos of the prefab
		if(!cachedPrevValues)
		{
			// Captured only on the first enable. The flag is serialized, so later language
			// switches never overwrite the prefab's own font and position with localised ones.
			prevFont = text.font;
			prevLocalPosition = transform.localPosition;
		}
		
		// A fresh default is made on every enable. UpdateLanguage then writes the chosen language
		// into it.
		defaultLanguageInfo = new LanguageInfo();
		currentLanguageInfo = defaultLanguageInfo;

        // start the timer from the start upon enabled always
        if (refreshMeshTimer != null)
            refreshMeshTimer.Reset();

        if (CanSubToRefresh)
        {
            LocNotifier.instance.OnRefreshTextEvent += this.OnLocalesRefreshed;
        }

        base.OnEnable();
	}

	protected override void OnDisable()
	{
		if(CanSubToRefresh)
		{
			LocNotifier.instance.OnRefreshTextEvent -= this.OnLocalesRefreshed;
		}

        base.OnDisable();
    }

	private void OnLocalesRefreshed()
	{
		this.UpdateLanguage(LocManager.Instance.CurrentLanguage);
	}

	// Have to call this to edit it. Replaces the current locale id and its lang info.
	public void Replace(string newId, LanguageInfo[] newInfo)
	{
		// Init comes first so that defaultLanguageInfo exists before UpdateLanguage reads it.
		this.Init();
		this.localeId = newId;
		this.info = newInfo;

		// The default info's language always tracks the last applied language, so this reapplies
		// the same language with the new info array.
		this.UpdateLanguage(this.defaultLanguageInfo.language);
		this.Refresh();
	}

    // returns the raw size used for the UI element
    public override float GetTextSize()
	{
		return text.fontSize;
    }

    // Interface method. Cannot reset locale context.
    public override void SetLocaleText(string newId, params object[] context)
    {
        localeId = newId;
        localeContext = context;
        usingLocaleText = true;

        Refresh();
    }

	public override void SetRawText(string newText)
	{
		this.rawText = newText;
		this.usingLocaleText = false;
		this.Refresh();
	}

	protected override void Update()
	{
        base.Update();

        if (refreshMeshTimer != null)
		{
			refreshMeshTimer.Step(Time.deltaTime);
		}
	}

	public override void Refresh()
	{
        // Does nothing before Init, or before OnEnable has fetched the TMP_Text.
        if(!this.initialised || text == null)
        {
            return;
        }
		
		LanguageInfo language = currentLanguageInfo;
		
        // A serialized entry can come back with a null curve. It is replaced so RefreshMesh can
        // read its keys.
        if(language.vertexCurve == null)
        {
            // it will re set the new language anyway so this wont happen often
            language.vertexCurve = new AnimationCurve();
        }

		// With doNotLocalise set, text, size, position and font are left alone, but the mesh is
		// still bent.
		if(this.doNotLocalise == false)
		{
			if(usingLocaleText)
			{
				// This overwrites rawText with the localised string. When the id is not found, it
				// becomes the id itself.
				LocManager.Instance.Get(this.currentLanguageInfo.language, localeId, out this.rawText, localeContext);
				text.text = this.rawText;
			}
			else
			{
				text.text = this.rawText;
			}

			// Size is always derived from the cached prefab size, so switches never compound. For
			// example, prefab 36 with multiplier 0.8 gives 28.8 every time.
			text.fontSize = prevTextSize * currentLanguageInfo.sizeMultiplier;

			if(this.enablePositionOffset)
			{
				this.transform.localPosition = this.prevLocalPosition + language.positionOffset;
			}

			LocManager.TextMeshFonts fonts = LocManager.Instance.GetLanguageTMFont(this.currentLanguageInfo.language);
			// Languages with no font entry fall back to the prefab's cached font.
			if(fonts != null)
			{
				text.font = fonts.Font;
			}
			else
			{
				text.font = prevFont;
			}
		}

		this.RefreshMesh();
	}

	public override LanguageInfo[] GetInfo()
	{
        if(info == null)
        {
            // An empty array lets UpdateLanguage iterate without a null check.
            info = new LanguageInfo[0];
        }

		return info;
	}

	private void RefreshMesh()
	{
		LanguageInfo language = currentLanguageInfo;

        // The keys are copied into a new curve so the PingPong wrap modes do not alter the
        // serialized curve. PingPong mirrors samples that fall outside 0..1.
        AnimationCurve vertexCurve = new AnimationCurve();
        vertexCurve.keys = language.vertexCurve.keys;
        vertexCurve.preWrapMode = WrapMode.PingPong;
        vertexCurve.postWrapMode = WrapMode.PingPong;

        // A curveScale of 1 gives 10 units of vertical offset per unit of curve value.
        float offset = language.curveScale * 10f;

		// This regenerates the vertices from the text, so each pass starts from an unbent mesh and
		// repeated refreshes do not stack rotations.
		text.havePropertiesChanged = true;
		text.ForceMeshUpdate();
		
		TMP_TextInfo textInfo = text.textInfo;

		// Get the characters in the text
		int charCount = textInfo.characterCount;
		
		// Empty text has nothing to bend, and the vertex upload is skipped.
		if (charCount == 0)
			return;

		// determine the min and max bounds of the text
		float boundsMinX = text.bounds.min.x;
		float boundsMaxX = text.bounds.max.x;
		
		// track the number of actually visible chars
		int visibleCount = 0;
		
		for (int i = 0; i < charCount; i++)
		{
			if (i < 0 || i >= textInfo.characterInfo.Length) continue;
			
			TMP_CharacterInfo charInfo = textInfo.characterInfo[i];
			
			// skip characters that are not visible
			if (!charInfo.isVisible)
				continue;
			
			// Get the index of the material / sub text object used by this character.
			int meshIndex = charInfo.materialReferenceIndex;
			
			// index of the first vertex of this character
			int vertexIndex = charInfo.vertexIndex;
			
			// Get a reference to the vertex data for this character
			Vector3[] verts = textInfo.meshInfo[meshIndex].vertices;
            if (verts == null)
            {
                continue;
            }
            
            // find the center point of this character
            Vector3 charMid = new Vector2((verts[vertexIndex].x + verts[vertexIndex + 2].x) / 2, charInfo.baseLine);
			
			// move character to left to center it to the middle
			verts[vertexIndex] += -charMid;
			verts[vertexIndex + 1] += -charMid;
			verts[vertexIndex + 2] += -charMid;
			verts[vertexIndex + 3] += -charMid;
			
			// get the values as a 0 - 1 range
			float startLerp = (charMid.x - boundsMinX) / (boundsMaxX - boundsMinX);
			// A second sample just to the right is used to estimate the curve's slope at this
			// glyph.
			float endLerp = startLerp + 0.0001f;
			
			// evaluate a position via the mark up curve in the inspector
			float start = vertexCurve.Evaluate(startLerp) * offset;
			float end = vertexCurve.Evaluate(endLerp) * offset;
			
			Vector3 startVec = new Vector3(1, 0);
			// This is the chord from the curve point at the glyph to the point just after it. Its
			// angle from +X is the tangent angle.
			Vector3 endVec = new Vector3(endLerp * (boundsMaxX - boundsMinX) + boundsMinX, end) - new Vector3(charMid.x , start);
			
			float angle = Mathf.Acos(Vector3.Dot(startVec, endVec.normalized)) * Mathf.Rad2Deg;
			Vector3 cross = Vector3.Cross(startVec, endVec);
			
			// Acos only gives 0..180, so the sign of cross.z picks the direction. For example, 30
			// with a negative z becomes 330, which is -30 degrees.
			float newAngle = cross.z > 0 ? angle : 360 - angle;
			
			// The glyph is rotated about its pivot, then lifted by the curve height at its
			// position.
			Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0, start, 0), Quaternion.Euler(0, 0, newAngle), Vector3.one);

			verts[vertexIndex] = matrix.MultiplyPoint3x4(verts[vertexIndex]);
			verts[vertexIndex + 1] = matrix.MultiplyPoint3x4(verts[vertexIndex + 1]);
			verts[vertexIndex + 2] = matrix.MultiplyPoint3x4(verts[vertexIndex + 2]);
			verts[vertexIndex + 3] = matrix.MultiplyPoint3x4(verts[vertexIndex + 3]);
			
			// offset it back
			verts[vertexIndex] += charMid;
			verts[vertexIndex + 1] += charMid;
			verts[vertexIndex + 2] += charMid;
			verts[vertexIndex + 3] += charMid;

			visibleCount++;
		}
		
		// update vertex data since we according moving vertexes
		if(visibleCount > 0)
        {
            text.UpdateVertexData();
        }
		
	}
}
