/*
 * On the Switch platform, turns a face-button icon by a fixed angle for each button and
 * counter-sets its Shadow offset. Other platforms leave the transform and shadow untouched.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonIconRotator : MonoBehaviour
{
   [SerializeField] private Shadow shadow;
 public enum buttons{
      A,
      B,
      X,
      Y
 }

 public buttons targetButton;

   void OnEnable(){
      // Replaces the serialized shadow on every enable. Without a Shadow component it becomes
      // null, and the offset lines are skipped.
      shadow = GetComponent<Shadow>();

      if(Application.platform == RuntimePlatform.Switch){
         if(targetButton == buttons.A){
            transform.localEulerAngles = Vector3.zero;
            if(shadow != null){
               shadow.effectDistance = new Vector2(6,-6);
            }
         }
         else if(targetButton == buttons.B){
            // Shadow offsets rotate with the icon: local (6,6) turned -90 degrees shows at (6,-6),
            // the same as A. The Y and X cases likewise land on (6,-6).
            transform.localEulerAngles = new Vector3(0,0,-90);
            if(shadow != null){
               shadow.effectDistance = new Vector2(6,6);
            }
         }
         else if(targetButton == buttons.Y){
            transform.localEulerAngles = new Vector3(0,0,90);
            if(shadow != null){
               shadow.effectDistance = new Vector2(-6,-6);
            }
         }
         else if(targetButton == buttons.X){
            transform.localEulerAngles = new Vector3(0,0,180);
            if(shadow != null){
               shadow.effectDistance = new Vector2(-6,6);
            }
         }
      }
   }
}
