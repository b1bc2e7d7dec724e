/*
 * Shows one case piece as a UI card that starts hidden and is revealed by an animated flip.
 * prepare fills the hidden face from data's type and frequency, using sprites on
 * CaseController.instance and destroying widgets that type does not use. scaleAndDisplay then runs
 * scaleAnimation, which enlarges the card, turns it edge-on, fills in data.cardData while it is
 * invisible, turns it back and hands off to scaleBackAnimation. Go tweens move the transform while
 * coroutine waits keep the steps in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class CasePiece : MonoBehaviour
{
	public CasePieceData data;
	public Text titleLabel;
	public Text cardLabel;
	public Text levelLabel;
	public Text groupLabel;
	public Text frequencyLabel;
	public Image bg;
	public Image pon1;
	public Image pon2;
	public Image cardIcon;
	public Image groupIcon;
	public Image bottomGlow;
	public Image backGlow;
	public RawImage carTexture;
	public Image[] stars;
	public RectTransform pon1Transform;
	public RectTransform pon2Transform;
	/// <summary>
	/// Captured when the reveal starts and used by scaleBackAnimation as its target, so it only
	/// holds a real value after scaleAnimation has begun.
	/// </summary>
	private Vector3 originalPosition;

	/// <summary>
	/// Whichever piece most recently entered a 2D trigger becomes the shared active piece.
	/// </summary>
	private void OnTriggerEnter2D() {
		CaseController.activePiece = this;
	}

	public void prepare() {
		this.frequencyLabel.enabled = true;
		// Localization keys are lower-cased enum names, so frequency Epic looks up "epic".
		this.frequencyLabel.text = LocalizationManager.GetTranslation(this.data.frequency.ToString().ToLower(), true, 0, true, false, null, null);
		this.titleLabel.text = LocalizationManager.GetTranslation(this.data.type.ToString().ToLower(), true, 0, true, false, null, null);
		// Until the reveal, the level shows as "?" in black at 30% opacity.
		this.levelLabel.text = "?";
		this.levelLabel.color = new Color(0f, 0f, 0f, 0.3f);
		this.cardIcon.enabled = false;
		this.groupLabel.enabled = false;
		this.groupIcon.enabled = false;
		for (int i = 0; i < this.stars.Length; i++) {
			this.stars[i].enabled = false;
		}
		// Only Epic and Uncommon get a coloured glow and label; other frequencies hide the glow
		// and keep the label colour.
		if (this.data.frequency == CasePieceFrequency.Epic) {
			this.bottomGlow.enabled = true;
			this.bottomGlow.color = GameColors.cardExtremeColor;
			this.frequencyLabel.color = GameColors.cardExtremeColor;
		} else if (this.data.frequency == CasePieceFrequency.Uncommon) {
			this.bottomGlow.enabled = true;
			this.bottomGlow.color = GameColors.cardUncommonColor;
			this.frequencyLabel.color = GameColors.cardUncommonColor;
		} else {
			this.bottomGlow.enabled = false;
		}
		// DRAW pieces keep the car texture and lose the level label and icon objects; other types
		// keep those two and lose the car texture. scaleAnimation depends on this split and only
		// touches levelLabel and cardIcon for non-DRAW types.
		if (this.data.type == CardTypes.DRAW) {
			this.carTexture.texture = CaseController.instance.carUnknownSprite.texture;
			this.cardLabel.text = string.Empty;
			this.bg.sprite = CaseController.instance.cardBlueprintSprite;
			this.cardIcon.sprite = CaseController.instance.iconBlueprintSprite;
			UnityEngine.Object.DestroyImmediate(this.levelLabel.gameObject);
			UnityEngine.Object.DestroyImmediate(this.cardIcon.gameObject);
		} else {
			if (this.data.type == CardTypes.ENGINE) {
				this.bg.sprite = CaseController.instance.cardSpeedSprite;
				this.cardIcon.sprite = CaseController.instance.iconSpeedSprite;
			} else if (this.data.type == CardTypes.GEARBOX) {
				this.bg.sprite = CaseController.instance.cardAccelerationSprite;
				this.cardIcon.sprite = CaseController.instance.iconAccelerationSprite;
			} else if (this.data.type == CardTypes.TIRE) {
				this.bg.sprite = CaseController.instance.cardHandlingSprite;
				this.cardIcon.sprite = CaseController.instance.iconHandlingSprite;
			} else if (this.data.type == CardTypes.ECU) {
				this.bg.sprite = CaseController.instance.cardBrakeSprite;
				this.cardIcon.sprite = CaseController.instance.iconBrakeSprite;
			} else if (this.data.type == CardTypes.NITRO) {
				this.bg.sprite = CaseController.instance.cardNitroSprite;
				this.cardIcon.sprite = CaseController.instance.iconNitroSprite;
			}
			this.cardLabel.text = LocalizationManager.GetTranslation("card", true, 0, true, false, null, null);
			UnityEngine.Object.DestroyImmediate(this.carTexture.gameObject);
		}
	}

	/// <summary>
	/// Position and scale tween back together over one second. The background fades after that, and
	/// the piece is reparented under currentPieces with its world position kept. As first sibling
	/// it draws behind the other pieces there.
	/// </summary>
	public IEnumerator scaleBackAnimation() {
		Go.to(this.transform, 1f, new GoTweenConfig().localPosition(this.originalPosition, false).setEaseType(GoEaseType.CircInOut));
		Go.to(this.transform, 1f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.CircInOut));
		yield return new WaitForSeconds(1f);
		CaseController.fadeOutBG(true);
		this.transform.SetParent(CaseController.instance.currentPieces, true);
		this.transform.SetAsFirstSibling();
		yield break;
	}

	/// <summary>
	/// Scale is reset to one after reparenting so the growth tween always starts from normal size.
	/// </summary>
	public void scaleAndDisplay() {
		base.transform.SetParent(CaseController.instance.container.transform, true);
		base.transform.localScale = Vector3.one;
		base.StartCoroutine(this.scaleAnimation());
	}

	/// <summary>
	/// Both coroutines start in the same frame, so the half-second edge-on turn runs alongside the
	/// one-second return.
	/// </summary>
	public void closeClicked() {
		base.StartCoroutine(this.turnBackAnimation());
		base.StartCoroutine(this.scaleBackAnimation());
	}

	private void scaleBackAndTurnInstantly() {
	}

	public void buttonViewITEMClicked() {
	}

	private IEnumerator turnBackAnimation() {
		Go.to(this.transform, 0.5f, new GoTweenConfig().localRotation(new Vector3(0f, 90f, 0f), false).setEaseType(GoEaseType.CircIn));
		yield return new WaitForSeconds(0.5f);
		yield break;
	}

	/// <summary>
	/// Timeline: a 1 s elastic growth to 1.3 within a 2 s hold, then a 0.3 s turn to 90 degrees on
	/// Y within a 1 s wait. The content swaps while the card is edge-on, then comes a 0.3 s turn
	/// back, a 3 s display and finally scaleBackAnimation.
	/// </summary>
	private IEnumerator scaleAnimation() {
		this.originalPosition = this.transform.localPosition;
		Go.to(this.transform, 1f, new GoTweenConfig().scale(new Vector3(1.3f, 1.3f, 1.3f), false).setEaseType(GoEaseType.ElasticOut));
		yield return new WaitForSeconds(2f);
		Go.to(this.transform, 0.3f, new GoTweenConfig().localRotation(new Vector3(0f, 90f, 0f), false).setEaseType(GoEaseType.CircIn));
		yield return new WaitForSeconds(1f);
		if (this.data.type == CardTypes.DRAW) {
			this.cardLabel.text = this.data.cardData.carModel;
		} else {
			this.cardIcon.enabled = true;
			this.cardIcon.SetNativeSize();
			this.levelLabel.text = this.data.cardData.level.ToString();
			this.levelLabel.color = Color.white;
		}
		this.frequencyLabel.enabled = false;
		this.bottomGlow.enabled = false;
		this.backGlow.enabled = false;
		this.groupLabel.text = this.data.cardData.carGroup.ToString();
		this.groupLabel.enabled = true;
		this.groupIcon.enabled = true;
		if (this.data.cardData.carGroup == CarGroups.A) {
			this.groupIcon.sprite = CaseController.instance.groupScooterSprite;
		} else if (this.data.cardData.carGroup == CarGroups.B) {
			this.groupIcon.sprite = CaseController.instance.groupEnduroSprite;
		} else if (this.data.cardData.carGroup == CarGroups.C) {
			this.groupIcon.sprite = CaseController.instance.groupCruiserSprite;
		} else if (this.data.cardData.carGroup == CarGroups.D) {
			this.groupIcon.sprite = CaseController.instance.groupCitySprite;
		} else if (this.data.cardData.carGroup == CarGroups.E) {
			this.groupIcon.sprite = CaseController.instance.groupSportSprite;
		}
		// Requires at least six images in stars. With star = 3, indices 0 to 2 get iconStar and 3
		// to 5 get iconStarNull.
		for (int i = 0; i < 6; i++) {
			this.stars[i].enabled = true;
			if (i < this.data.cardData.star) {
				this.stars[i].sprite = CaseController.instance.iconStar;
			} else {
				this.stars[i].sprite = CaseController.instance.iconStarNull;
			}
		}
		Go.to(this.transform, 0.3f, new GoTweenConfig().localRotation(new Vector3(0f, 0f, 0f), false).setEaseType(GoEaseType.CircOut));
		yield return new WaitForSeconds(3f);
		base.StartCoroutine(this.scaleBackAnimation());
		yield break;
	}
}

[Serializable]
public class CasePieceData
{
	public CardTypes type;
	public CasePieceFrequency frequency;
	public int chance;
	/// <summary>
	/// Not serialized, so it must be assigned at runtime before scaleAnimation reads it.
	/// </summary>
	[NonSerialized]
	public CaseCardData cardData;
}

[Serializable]
public class CaseCardData
{
	public CardTypes type;
	public int level;
	public int star;
	public int amount;
	public CarGroups carGroup;
	public string carModel;
}
