/*
 * Uses a row of child toggles as a level meter: by index it disables or hides toggles, marks a
 * half heart for a half level, or tints one toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleBar : MonoBehaviour {
    Toggle[] _toggles;
    
    void Awake() {
        _toggles = GetComponentsInChildren<Toggle>();
    }
    
    public void SetLevel(int level) {
        for(int i = 0; i < _toggles.Length; i++) {            
            // Toggle i becomes interactable only when level < i + 1, so level 2 leaves toggles 0
            // and 1 non-interactable and the rest interactable.
            _toggles[i].interactable = level < i + 1;
        }
    }
    
    public void SetLevelActive(int level) {
		
        for(int i = 0; i < _toggles.Length; i++) {            
            _toggles[i].gameObject.SetActive(level > i);
        }
    }
    
    public void SetLevel(float level) {
        for(int i = 0; i < _toggles.Length; i++) {        
            // Every toggle is reset to the white heart first, so a half icon from an earlier call
            // does not linger.
            UIController.DisplaySprite ("Heart_Icon_white", _toggles[i].image);
            
            _toggles[i].interactable = level < i + 1;
            // Only a level with a fraction of exactly .5 gets a half icon: 2.5 gives floor 2, 2.5
            // % .5 == 0 and 2.5 % 1 == .5, so toggle 2 shows it, while 3 or 2.3 show none.
            if(Mathf.FloorToInt(level) == i && level % .5f == 0 && level % 1 != 0) {
                UIController.DisplaySprite("Heart_Icon_half", _toggles[i].image);
            }
        }
    }
        
    public void SetToggleColor(int index, Color color) {
        for(int i = 0; i < _toggles.Length; i++) {
            // Only the toggle at index gets the colour; all the others go back to white, so an
            // index out of range makes every toggle white.
            Color toggleColor = i == index ? color : Color.white;
            ColorBlock cb = _toggles[i].colors;
            cb.normalColor = toggleColor;
            _toggles[i].colors = cb;
            _toggles[i].targetGraphic.color = toggleColor;
        }
    }
    
    public Toggle[] toggles {
        get {
            return _toggles;
        }
    }
}
