/*
 * One role card in a carousel. The setters for visibility, selection and position act only when
 * the value changes. The selection sprite shows only while the card is both visible and selected.
 * Position is clamped to -1..1 and passed to the calculator, which places and scales the
 * transform.
 */
using UnityEngine;

public class RolePreview : MonoBehaviour
{
	private bool isVisable_;
	private bool isSelected_;
	private float position_;
	
	public UISprite roleSprite;
	public UISprite selSprite;
	
	private Transform trans;
	private RolePreviewTransformCalculater calculater;

	public bool isVisable
	{
		get { return isVisable_; }
		set { if(isVisable_ != value) SetVisable(value); }
    }
	
	public bool isSelected
	{
		get { return isSelected_; }
		set 
		{ 
			if(isSelected_ != value)
			{
				isSelected_ = value;
				selSprite.gameObject.SetActive(value && isVisable_);
			}
		}
	}
	
	public float position
	{
		get { return position_; }
		set 
		{ 
			// Clamping happens before the comparison, so 1.5 becomes 1 and does nothing if the
			// card is already at 1.
			value = Mathf.Clamp(value, -1.0f, 1.0f);

			if(position_ != value)
			{
				SetPosition(value);
			}
		}
	}

	public void Init(string name, string spriteName, RolePreviewTransformCalculater calculater)
	{
		this.name = name;

		trans = this.transform;
		this.calculater = calculater;

		roleSprite.spriteName = spriteName;
		roleSprite.MakePixelPerfect();

		// Called directly so that Init sets the sprites and transform even when the fields already
		// hold these values.
		SetVisable(false);
		SetPosition(0.0f);
	}
	
	void SetVisable(bool value)
	{
		isVisable_ = value;
		roleSprite.gameObject.SetActive(value);
		selSprite.gameObject.SetActive(value && isSelected);
    }
	
	void SetPosition(float value)
	{
		position_ = value;
		calculater.Calc(trans, value);
	}
}
