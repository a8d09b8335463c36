/*
 * Animates a UI element's scale each frame from its hover, selection and press state. It grows
 * toward 1.06 on hover or selection and snaps to 0.93 on press. Unscaled time keeps it moving
 * while the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// Panel düğmelerine üzerine gelince büyüme + basınca küçülme hissi.
// Deaktif objede etkisizdir — gizlenince durum ve ölçek sıfırlanır.
public class DugmeVurgu : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
                          ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler {
    bool fare, secili, basili;
    float s = 1f;

    /// <summary>
    /// Setting s here makes the shrink instant; Update only holds it at 0.93 while pressed.
    /// </summary>
    public void OnPointerDown(PointerEventData e) { basili = true; s = 0.93f; }
    public void OnPointerUp(PointerEventData e) { basili = false; }
    public void OnPointerEnter(PointerEventData e) { fare = true; }
    public void OnPointerExit(PointerEventData e) { fare = false; }
    public void OnSelect(BaseEventData e) { secili = true; }
    public void OnDeselect(BaseEventData e) { secili = false; }

    void OnDisable() { fare = secili = basili = false; s = 1f; transform.localScale = Vector3.one; }

    void Update() {
        // Basılıyken 0.93; bırakınca durum Enter/Select'ten sürer
        float hedef = basili ? 0.93f : ((fare || secili) ? 1.06f : 1f);
        // Rate per second is 3 while pressed, 1.2 otherwise; going from 1 to 1.06 takes 0.06 / 1.2
        // = 0.05 s.
        s = Mathf.MoveTowards(s, hedef, Time.unscaledDeltaTime * (basili ? 3f : 1.2f));
        transform.localScale = new Vector3(s, s, 1f);
    }
}
