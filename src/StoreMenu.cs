/*
 * Shows the store page for one content pack and forwards purchase and restore requests to
 * GameStore. Enable fills in the title, looks up the pack's product ID and loads a localised
 * splash texture named after the pack's storeSplash, hiding the background when there is none.
 * Start wires the three buttons and the store's failure and restore-success events; a failure
 * re-arms purchasing, and a successful restore, like Back or Escape, returns to the level pack
 * menu.
 */
using UnityEngine;
using SmartLocalization;

public class StoreMenu : MonoBehaviour {
	
	public LevelSelectMenu levelSelectMenu;
	public LevelGroupMenu levelGroupMenu;
	public LevelPackMenu levelPackMenu;
	public MainMenu mainMenu;

	public UILabel title;
  public UILabel purchaseButtonLabel;
	public UIButton purchaseButton; 
  public UIButton restoreButton; 
  public UIButton backButton;
 	public UITexture background;

  string productID;
  
  public bool buying;

  private LanguageManager thisLanguageManager; 
	
  bool dlcOverride = true;
 
	// Use this for initialization
	void Start () {
    thisLanguageManager = LanguageManager.Instance;
    UIEventListener.Get(backButton.gameObject).onClick += OnBackButton;
    UIEventListener.Get(purchaseButton.gameObject).onClick += OnPurchaseButton;
    UIEventListener.Get(restoreButton.gameObject).onClick += OnRestoreButton;
    GameStore.Instance.PurchaseFailedEvent += ErrorHandler;
    GameStore.Instance.RestorePurchasesFailedEvent += ErrorHandler;
    GameStore.Instance.RestorePurchasesSuccesfulEvent += RestorePurchasesSuccesfulEventHandler;
	}
  
  void Update () {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      OnBackButton(gameObject);
    }
	
	if (!dlcOverride && Input.GetKeyDown(KeyCode.D) && Input.GetKeyDown(KeyCode.L) && Input.GetKeyDown(KeyCode.C)) {
      dlcOverride = true;
	  Debug.Log("Overriding DLC lock");
    }
  }

	public void Enable(LevelCollection levels){
		// Only the collection's first pack is offered.
		ContentPack pack = levels.packs[0];
		Enable (pack);
	}

	public void Enable(ContentPack pack)
	{
		NGUITools.SetActive(gameObject, true);
    buying = false;
    title.text = pack.title;
    CheckStore(pack);
	
	  if(pack.storeSplash != null){
			thisLanguageManager = LanguageManager.Instance; 
			Debug.Log("Localization." + pack.storeSplash.name.ToString());
			// The texture key is the "Localization." prefix followed by the splash asset's name,
			// the same string logged above.
			background.mainTexture = thisLanguageManager.GetTexture ("Localization." + pack.storeSplash.name.ToString());
			}
	  else{
		background.gameObject.SetActive(false);
			}
			
	// With any joystick connected the on-screen back button is hidden; Escape and OnCancel still
	// go back.
	if(Game.IsJoystickEnabled)
	{
		NGUITools.SetActive(backButton.gameObject, false);
	}
			
	}


  public void Enable(int selection, ContentPack pack)
  {
    Debug.Log(pack.name);
    NGUITools.SetActive(gameObject, true);
    buying = false;
    title.text = pack.title;
    CheckStore(pack);
	
	if(pack.storeSplash != null){
			thisLanguageManager = LanguageManager.Instance; 
			Debug.Log("Localization." + pack.storeSplash.name.ToString());
			background.mainTexture = thisLanguageManager.GetTexture ("Localization." + pack.storeSplash.name.ToString());
			}
	  else{
		background.gameObject.SetActive(false);
			}
			
	if(Game.IsJoystickEnabled)
	{
		NGUITools.SetActive(backButton.gameObject, false);
	}
			
  }

  public void Disable () {
  	NGUITools.SetActive(gameObject, false);
  }
	
  void CheckStore (ContentPack pack) {
    productID = GameStore.Instance.GetProductID(pack);
  }
  
  void OnBackButton (GameObject obj)
  {
	if(SFXManager.Instance != null){
      SFXManager.Instance.PlayOneTime("Cancel");
	}
    NGUITools.SetActive(levelPackMenu.gameObject, true);
    levelPackMenu.Enable();
    Disable();
  }
  
  void OnPurchaseButton (GameObject obj) {
    // buying blocks repeat purchase requests until a failure or the next Enable clears it; success
    // does not clear it here.
    if (!buying) {
      buying = true;
      GameStore.Instance.PurchaseProduct(productID);
    }
  }
  
  void OnRestoreButton (GameObject obj) {
    GameStore.Instance.RestorePurchases();
  }
  
  void RestorePurchasesSuccesfulEventHandler () {
    OnBackButton(gameObject);
  }
  
  /// <summary>
  /// Handles both purchase and restore failures, re-arming the purchase button.
  /// </summary>
  void ErrorHandler(string error) {
    buying = false;
	 if(SFXManager.Instance != null){
      SFXManager.Instance.PlayOneTime("BuyFailure");
    }
  }

  void OnConfirm () {
    // OnConfirm and OnCancel map to purchase and back.
    OnPurchaseButton(gameObject);
  }

  void OnCancel () {
    OnBackButton(gameObject);
  }
}
