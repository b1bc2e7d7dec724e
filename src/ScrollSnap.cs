/*
 * Runs a snapping level carousel on a ScrollRect. Start gathers the ScrollElement pages, and
 * shortly after it setPositions turns each page's x position into a normalized scroll point and
 * jumps to the level already selected in DataController. Drags record the page nearest the drag
 * start. On release, OnEndDrag picks a target page, which can step one page further on a fast
 * fling, and sets LerpH or LerpV. Update then eases the scroll position and page scales toward
 * that target until it is within 0.001. GotoLevel starts the same animation from code, and
 * CheckPages mirrors the current page on optional pagination toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

//Attach this script as a parent to the game object to be scrolled through. 
//The game object's immediate children in the hierarchy should be the pages and should have 'ScrollElement' scripts attached to them. 
//The parent object should also have a 'Scroll Rect' component attached to it. 
[RequireComponent(typeof(ScrollRect))]
public class ScrollSnap : MonoBehaviour
,IDragHandler
,IBeginDragHandler
,IEndDragHandler //After they lift their finger, the list can snap to the nearest page
{
  //Variables for switching between pages
	public float snapSpeed = 10f;

	/// <summary>
	/// Speed in scroll-velocity units above which a release that stays on its starting page still
	/// moves one page over.
	/// </summary>
	public float inertiaCutoffMagnitude = 200f;

	/// <summary>
	/// Optional; child i must carry a Toggle and stands for page i.
	/// </summary>
	public Transform pagination;

	[Tooltip("Snap horizontally")]
	public bool snapInH = true;

	[Tooltip("Snap vertically")]
	public bool snapInV = true;

	public float activeElementScale = 1f;

	public float inactiveElementScale = 1f;

  /// <summary>
  /// The content's child count; elements, points and pagination are all indexed by this page index.
  /// </summary>
  private int pageCount = 1;
	private float totalWidth;
  private ScrollElement[] elements;
  /// <summary>
  /// Normalized scroll positions, one per page, that drags and GotoLevel snap to.
  /// </summary>
  private float[] points;
  private ScrollRect scroll;
  private bool LerpH;
  private float targetH;
  private bool LerpV;
  private float targetV;
  private int currentElement;
  /// <summary>
  /// Page nearest the scroll position at the first OnDrag of the current gesture.
  /// </summary>
  private int dragStartNearest;
  private float screenRate;

  private bool dragInit = true;
  // Use this for initialization
  void Start()
  {
    scroll = gameObject.GetComponent<ScrollRect>();
    scroll.inertia = true;
    pageCount = scroll.content.transform.childCount;
    elements = new ScrollElement[pageCount];
    for(int i=0; i<pageCount; i++)
    {
      // Fills elements in the order the content's ScrollElement components are returned, so page i
      // must hold the i-th one.
      elements[i] = scroll.content.transform.GetComponentsInChildren<ScrollElement>()[i];
    }
    screenRate = (float)Screen.width/Screen.height;
    // setPositions runs 0.1 s later rather than here, so points is built from the content width
    // and child positions at that moment.
    Invoke("setPositions", 0.1f);
  }
	//setPosition - Determines the points in the middle of each page to which to snap. 
	private void setPositions()
	{
		totalWidth = scroll.content.rect.width;
		if (pageCount > 0) {
			points = new float[pageCount];
			for (int i = 0; i < pageCount; i++) {
				// Stretches child proportions around the centre. For example, with totalWidth 2000
				// and screenRate 16/9, scale is 2000/720 ≈ 2.78, so a child at x 640 (proportion
				// 0.32) maps to 0.5 − 0.18·2.78 ≈ 0, and one at x 1000 maps to 0.5.
				float scale = totalWidth / (totalWidth - screenRate * 720);
				float posX = scroll.content.transform.GetChild(i).GetComponent<RectTransform> ().anchoredPosition.x;
				float proportion = posX / totalWidth;
				float newPosX = 0.5f + (proportion - 0.5f) * scale;
				points [i] = newPosX;
			}
		} else {
			//There are no pages so no snapping
			points[0] = 0;
		}
    
    // 맵세팅에서 돌아왔을 때
    for(int i=0;i<pageCount;i++) {
      // Starts on the card of the level already chosen and jumps there without animation; if no
      // card matches, the scroll stays where it is.
      if(DataController.instance.selectedLevel == elements[i].levelType) {
        GotoTarget(i);
        break;
      }
    }
	}

	void Update ()
	{
		//If page is moving to a page, lerp towards it
		if (LerpH) {
			// Moves a fixed fraction of the remaining gap each frame: with snapSpeed 10 and a
			// 0.016 s frame, it covers 16%, and card scales ease at the same rate.
			scroll.horizontalNormalizedPosition = Mathf.Lerp (scroll.horizontalNormalizedPosition, targetH, snapSpeed * Time.deltaTime);
			for (int i = 0; i < pageCount; i++) {
				if (i == currentElement) {
					elements [i].transform.localScale = Vector3.Lerp (elements [i].transform.localScale, Vector3.one * activeElementScale, snapSpeed * Time.deltaTime);
				} else {
					elements [i].transform.localScale = Vector3.Lerp (elements [i].transform.localScale, Vector3.one * inactiveElementScale, snapSpeed * Time.deltaTime);
				}
			}
			if (Mathf.Abs (scroll.horizontalNormalizedPosition - targetH) < 0.001f) {
				LerpH = false;
			}
		}

		if (LerpV) {
			scroll.verticalNormalizedPosition = Mathf.Lerp (scroll.verticalNormalizedPosition, targetV, snapSpeed * Time.deltaTime);
			for (int i = 0; i < pageCount; i++) {
				if (i == currentElement) {
					elements [i].transform.localScale = Vector3.Lerp (elements[i].transform.localScale, Vector3.one * activeElementScale, snapSpeed * Time.deltaTime);
				} else {
					elements [i].transform.localScale = Vector3.Lerp (elements[i].transform.localScale, Vector3.one * inactiveElementScale, snapSpeed * Time.deltaTime);
				}
			}
			if (Mathf.Abs (scroll.verticalNormalizedPosition - targetV) < 0.001f) {
				LerpV = false;
			}
		}
	}

  public void OnBeginDrag(PointerEventData eventData)
  {
  }
  public void OnEndDrag(PointerEventData eventData)
  {
    // The nearest point is found from the horizontal position only, even when snapping vertically.
    currentElement = FindNearest(scroll.horizontalNormalizedPosition,points);
    if(currentElement == dragStartNearest) {
      // Squared speeds are compared to avoid a square root: with a cutoff of 200, sqrMagnitude
      // must exceed 40000. Negative x velocity moves to the next index.
      if(scroll.velocity.sqrMagnitude > inertiaCutoffMagnitude*inertiaCutoffMagnitude) {
        if(scroll.velocity.x < 0f) {
          currentElement = dragStartNearest + 1;
        } else if(scroll.velocity.x > 1f) {
          currentElement = dragStartNearest - 1;
        }
        // Keeps a fling past the first or last card on that card.
        currentElement = Mathf.Clamp(currentElement,0,points.Length-1);
      }
    }
    if(scroll.horizontal && snapInH) {
      targetH = points[currentElement];
      LerpH = true;
    }
    if(scroll.vertical && snapInV) {
      targetV = points[currentElement];
      LerpV = true;
    }
    elements[currentElement].SetSelected();
    CheckPages();
    // Scales are set at once only when no lerp will animate them.
    if(!LerpH && !LerpV) {
      RescaleElements();
    }
    // Re-arms OnDrag so the next gesture records its own start page.
    dragInit = true;
  }
  
  /// <summary>
  /// Jumps instantly with no easing, unlike GotoLevel.
  /// </summary>
  private void GotoTarget(int target) {
    currentElement = target;
    elements[currentElement].SetSelected();
    if(snapInH) {
      scroll.horizontalNormalizedPosition = points[currentElement];
    }
    if(snapInV) {
      scroll.verticalNormalizedPosition = points[currentElement];
    }
    RescaleElements();
    CheckPages();
  }

  /// <summary>
  /// Animated counterpart of GotoTarget that looks the card up by levelType; if no card matches,
  /// nothing changes.
  /// </summary>
  public void GotoLevel(LevelType levelType) {
    for(int i=0;i<pageCount;i++) {
      if(elements[i].levelType == levelType) {
        currentElement = i;
        if(snapInH) {
          targetH = points[currentElement];
          LerpH = true;
        }
        if(snapInV) {
          targetV = points[currentElement];
          LerpV = true;
        }
        elements[currentElement].SetSelected();
        CheckPages();
        if(!LerpH && !LerpV) {
          RescaleElements();
        }
        dragInit = true;
        break;
      }
    }
  }

  //RescaleElements - scales elements according to whether they are the current page
	void RescaleElements ()
	{
		for (int i = 0; i < pageCount; i++) {
			if (i == currentElement) {
				elements [i].transform.localScale = Vector3.one * activeElementScale;
			} else {
				elements [i].transform.localScale = Vector3.one * inactiveElementScale;
			}
		}
	}

  public void OnDrag(PointerEventData eventData)
  {
    // Only the first OnDrag after a release records the start page, so a slow drag-back is
    // measured from where the gesture began.
    if(dragInit) {
      dragStartNearest = FindNearest(scroll.horizontalNormalizedPosition,points);
      dragInit = false;
    }
    //If the user starts dragging again mid-lerp, let him
    LerpH = false;
    // Cancels any running snap so the user's drag is not fought by Update.
    LerpV = false;
  }
	//CheckPages - sets the current page toggle on (for pagination)
	void CheckPages ()
	{
		if (pagination) {
			for (int i = 0; i < pagination.transform.childCount; i++) {
				pagination.transform.GetChild (i).GetComponent<Toggle> ().isOn = (currentElement == i);
			}
		}
  }
  //FindNearest - given a value and float array, finds the nearest float in the array to the given value and its index
  int FindNearest(float f, float[] array)
  {
    float distance = Mathf.Infinity;
    int output = 0;
    for(int index = 0; index < array.Length; index++)
    {
      // The strict comparison keeps the lowest index on ties; an empty array returns 0.
      if(Mathf.Abs(array[index] - f) < distance) {
        distance = Mathf.Abs(array[index] - f);
        output = index;
      }
    }
    return output;
  }
}
