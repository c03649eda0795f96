using UnityEngine;
using UnityEngine.SceneManagement;

// Manages props assignment
public class PropManager : MonoBehaviour
{

   // function that puts a new armature on an skinned mesh renderer
   public static SkinnedMeshRenderer AddPropToArmature(GameObject prop, SkinnedMeshRenderer skinnedMesh,  Transform  propHolder, string rootBoneName="spine")
   {
      // A prop whose clone is already under the holder is not added twice, and the caller gets
      // null rather than the existing renderer.
      if(CheckIfWearing(prop, propHolder)){
         return null;
      }

      if(skinnedMesh == null){
         Debug.Log("No new armature assigned");
         return null;
      }

      // instanciate a copy of prop
      GameObject propCopy = InstanciateProp(prop);

      // set the prop in the prop holder
      MovePropToPropHolder(propCopy, propHolder);
      
      // set bone in prop
      SkinnedMeshRenderer newSkinnedMesh = propCopy.GetComponent<SkinnedMeshRenderer>();

      // The copy's own bones are read here but replaced below; the prop is driven entirely by the
      // target's skeleton.
      Transform[] bones = newSkinnedMesh.bones;
      
      // set root bone
      newSkinnedMesh.rootBone = skinnedMesh.rootBone;

      // set the bones
      newSkinnedMesh.bones = skinnedMesh.bones;


      // return the new skinned mesh
      return newSkinnedMesh;

   }

   private static GameObject InstanciateProp(GameObject duplicatedObject){
      
      // Unity names the instance after the source with "(Clone)" appended, which is what
      // CheckIfWearing matches on.
      GameObject prop = GameObject.Instantiate(duplicatedObject);
      
      PropTexture propTexture = prop.GetComponent<PropTexture>();

      // change prop texture
      if(propTexture != null){
         propTexture.SetRandomTexture();
      }
      return prop;
   }
   private static void MovePropToPropHolder(GameObject prop, Transform propHolder){
      prop.transform.SetParent(propHolder);
   }

   // Checks if there is already the equivalet prop in the holder
   // depending on the name
   public static bool CheckIfWearing(GameObject prop, Transform propHolder){
      // if there is already a prop in the holder
      foreach(Transform child in propHolder)
      {
         // Matching relies on the default "(Clone)" suffix; renaming a worn instance makes it
         // invisible to this check and to removal.
         if(child.name == prop.name + "(Clone)"){
            return true;
         }

      }
      
      return false;
   }

   // Gets worn item
   public static GameObject GetWornItemFromOriginalNameReference(GameObject prop, Transform propHolder){
      // if there is already a prop in the holder
      foreach(Transform child in propHolder)
      {
         // Returns the first matching child only, so with duplicates under one holder the others
         // stay.
         if(child.name == prop.name + "(Clone)"){
            return child.gameObject;
         }

      }

      return null;
   }

   // removes a part from the prop holder if it exists
   // uses another prop as reference for the name (you just want to remove a specific clone prop that matches the original prop reference)
   public static void DeletePart(GameObject _partToRemove, Transform propHolder){

      // Both lookups scan the holder by name; when nothing matches, wornItem is null and nothing
      // is destroyed.
      bool isWearing = CheckIfWearing(_partToRemove, propHolder);
      GameObject wornItem = GetWornItemFromOriginalNameReference(_partToRemove, propHolder);

      if(isWearing){
         // Immediate destruction lets a re-check in the same frame see the holder without the
         // item.
         DestroyImmediate(wornItem);
         return;
      }
   }

   

}
