using UnityEngine;

public static class Game {

  //check if touch is enabled
  public static bool IsTouchEnabled {
    get {
      return UICamera.GetTouchEnabled();
    } set {
      UICamera.SetTouchEnabled(value);
    }
  }

  // check if there is a joystick connected to the device.
  public static bool IsJoystickEnabled{
    get{
      string[] names = Input.GetJoystickNames();
      return names.Length > 0;
    }
 }
   public static bool IsSpecialRatio ()
   {
        float windowWidth = Screen.width; 
        float windowHeight = Screen.height;
   
       float aspect = windowWidth/windowHeight;
       float specialRatio = 1.2531328f;
   
                
    if(aspect > specialRatio) 
      {
        return false;
      }
      else
      {
        return true;
      }
    }
  

    public static bool IsEditor {
        get {
            #if UNITY_EDITOR
                return true;
            #else
            return false;
            #endif
        }
    }

}
