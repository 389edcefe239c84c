/*
 * Lets a UI element be dragged with the pointer while keeping it inside the root canvas; Start
 * caches the components and starting position, OnDrag moves and clamps, and OnEndDrag turns
 * raycast blocking on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragAndDrop : MonoBehaviour, IDragHandler, IEndDragHandler
{
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Vector2 initialPosition;

    private void Start()
    {
        // Any values assigned in the inspector are replaced by components found on this
        // GameObject.
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        initialPosition = rectTransform.anchoredPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Move at a visually consistent pace regardless of Canvas scale.
        Vector2 newPosition =
            rectTransform.anchoredPosition +
            eventData.delta / rectTransform.root.GetComponent<Canvas>().scaleFactor;

        // The root RectTransform's size sets the drag bounds.
        float parentWidth = rectTransform.root.GetComponent<RectTransform>().sizeDelta.x;
        float parentHeight = rectTransform.root.GetComponent<RectTransform>().sizeDelta.y;

        float width = rectTransform.sizeDelta.x;
        float height = rectTransform.sizeDelta.y;

        // Keeps half the element's size from each edge; parent width 800 and width 100 limit x to
        // -350..350.
        newPosition.x = Mathf.Clamp(newPosition.x, -parentWidth / 2 + width / 2, parentWidth / 2 - width / 2);
        newPosition.y = Mathf.Clamp(newPosition.y, -parentHeight / 2 + height / 2, parentHeight / 2 - height / 2);

        rectTransform.anchoredPosition = newPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Lets the element take pointer hits again after the drag.
        canvasGroup.blocksRaycasts = true;
    }
}
