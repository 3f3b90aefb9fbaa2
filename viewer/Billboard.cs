/*
 * Makes a logo object keep turning with the main camera. Start loads the logo texture from LogoRaw
 * bytes, or from DefaultLogoRaw if LogoRaw is null or empty, prefixes this object's and Child's
 * names with DestinationID, and puts ShopInfoButtonTexture on Child. Update then re-aims the
 * object every frame, and Dispose removes the logo texture. The properties must be set before
 * Start runs.
 */
using UnityEngine;

/// 3D logo that follow camera rotation.
/// It displays a 3D logo that is rotated each time camera moves
///
public class Billboard : MonoBehaviour 
{
    #region Private Members
    private Camera _cameraToLookAt;
    #endregion

    #region Public Properties
    public GameObject Child;
    public byte[] LogoRaw {
        get; set;
    }
    public byte[] DefaultLogoRaw {
        get; set;
    }
    public Texture2D ShopInfoButtonTexture {
        get; set;
    }
    public int DestinationID {
        get; set;
    }
    #endregion

    #region Unity Methods
    private void Start()
    {
        // Camera.main is read only once here; if no camera is tagged MainCamera, it is null and
        // Update skips rotating.
        _cameraToLookAt = Camera.main;

        // Logo
        if ( LogoRaw != null && LogoRaw.Length > 0 ) {
            // The 4x4 size is only a starting size, because LoadImage resizes the texture to the
            // decoded image.
            var tex = new Texture2D( 4, 4 );
            tex.LoadImage(LogoRaw);
            renderer.material.mainTexture = tex;
            // Reset LogoRaw so that the missing texture (if canceled) wont appear
            LogoRaw = null;
        }
        else if ( DefaultLogoRaw != null ) {
            var tex = new Texture2D( 4, 4 );
            tex.LoadImage(DefaultLogoRaw);
            renderer.material.mainTexture = tex;
        }

        // Rename object
        name = string.Format("{0}_{1}", DestinationID, name);
        if(Child != null){
            Child.name = string.Format("{0}_{1}", DestinationID, Child.name);
            if(ShopInfoButtonTexture != null){
                Child.renderer.material.mainTexture = ShopInfoButtonTexture;
            }
        }
    }

    private void Update()
    {
        if (_cameraToLookAt != null) {
            // The target is offset along the camera's up direction, so the object's forward axis
            // follows camera up, with world up as the roll hint.
            transform.LookAt( transform.position + _cameraToLookAt.transform.rotation * Vector3.up, Vector3.up );
        }
    }
    #endregion

    #region Public Methods
    public void Dispose()
    {
        // Only this renderer's texture is cleared; Child keeps its texture.
        renderer.material.mainTexture = null;
    }
    #endregion        
}
