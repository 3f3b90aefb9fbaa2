using UnityEngine;

/// Display a text on a logo, displayed only during selection
/// See "Block.cs" for code
public class Block3DText : MonoBehaviour
{
    #region Private struct
    private enum TextOrientation
    {
        Normal,
        Reverse
    }
    #endregion

    #region Private Members
    // Constant
    const float _DISTANCE_TEXT_CAMERA = 300;

    // Varialbe
    TextMesh _textMesh;

    // Text3D rotation when shop number is detected
    bool _animationRotation;

    // Direction of text on start, return by AlignTextToDestination()
    TextOrientation _textOrientation;

    // Last vertex of Title Baseline
    private Vector3 _vertexEnd;

    // Predifine game rotation, in compliance with normal text choice
    Vector3 _predifineNormalTextRotation = new Vector3(90f, 0f, 0f);
    Vector3 _predifineReverseTextRotation = new Vector3(90f, 180f, 0f);
    #endregion

    #region Public Properties
    public bool IsVisible {
        get; private set;
    }
    public bool IsPin {
        get; private set;
    }

    /// Destination name, visible letters
    public string Name {
        get; set;
    }

    /// Id to click on the good destination from Admin site
    /// same as the shape
    public int Id {
        get; set;
    }
    /// To align text to title
    public Vector2[] BaseLineTitle {
        get; set;
    }

    /// To get camera's rotation to display text in front of the camera
    public Transform CameraToLookAt {
        get; set;
    }
    /// To get camera's rotation to display text from the choosen camera
    public Transform CameraRail {
        get; set;
    }

    public Material TextMaterial;
    #endregion

    #region Unity Methods
    private void Start()
    {
        _textMesh = GetComponent<TextMesh>();
        _textMesh.text = Name;
        name = Name + "_text3D";

        // One unit below the spawn point; it is used only for labels with a baseline.
        _vertexEnd = new Vector3(transform.position.x, transform.position.y - 1f, transform.position.z);

        if (BaseLineTitle == null) // Pin mode
        {
            IsPin = true;

            // Looking at its own position gives a zero direction; the text then faces the camera
            // in Update.
            transform.LookAt(transform.position, Vector3.forward); // flip text if not show
        }
        else
        {
            IsPin = false;
            transform.position = _vertexEnd;
            // Calcul angle between baseline vector and perpendicular of camera
            Vector3 lVector = (new Vector3(BaseLineTitle[1].x, 0, BaseLineTitle[1].y) - new Vector3(BaseLineTitle[0].x, 0, BaseLineTitle[0].y)).normalized;
            var eulerAngles = CameraRail.eulerAngles;
            // The rail rotation is reset for a moment so the angle is measured against the rail's
            // unrotated right axis, then restored. The angle takes the sign of the turn around the
            // up axis, so mirrored baselines get opposite yaws.
            CameraRail.eulerAngles = Vector3.zero;
            Vector3 railRight = CameraRail.TransformDirection(CameraRail.right);
            float value = Vector3.Angle(lVector, railRight) * Mathf.Sign(Vector3.Cross(railRight, lVector).y);
            CameraRail.eulerAngles = eulerAngles;

            _textOrientation = TextOrientation.Normal;

            _predifineNormalTextRotation = new Vector3(_predifineNormalTextRotation.x, value, _predifineNormalTextRotation.z);
            // Built from the normal rotation's x and z, so both rotations differ only in yaw by
            // 180 degrees.
            _predifineReverseTextRotation = new Vector3(_predifineNormalTextRotation.x, value + 180, _predifineNormalTextRotation.z);

            transform.eulerAngles = _predifineNormalTextRotation;
        }

        renderer.sharedMaterial = TextMaterial;
        IsVisible = true;
    }

    private void Update()
    {
        // Check distance to deactivate when far
        var distance = Vector3.Distance(transform.position, CameraRail.position);
        if (distance >= _DISTANCE_TEXT_CAMERA && renderer.enabled)
        {
            renderer.enabled = false;
        }
        else if (distance < _DISTANCE_TEXT_CAMERA && !renderer.enabled)
        {
            renderer.enabled = true;
        }

        // Pin version : look at logo billboard previously showed
        if (renderer.enabled && IsVisible)
        {
            if (IsPin)
            {
                if (IsVisible && CameraToLookAt != null)
                {
                    transform.LookAt(transform.position + CameraToLookAt.rotation * Vector3.forward);
                }
            }
            else
            { // 2D view for majority of official project
                if (!_animationRotation)
                {
                    // Yaw difference between camera and text. Beyond ±90 degrees the text would
                    // read upside down, so it flips.
                    // Wrapped to -180..180, so a camera yaw of 350 against text at 10 gives -20.
                    var value = Mathf.DeltaAngle(_predifineNormalTextRotation.y, CameraRail.eulerAngles.y);
                    if (_textOrientation == TextOrientation.Normal && (value < -90f || value > 90f))
                    {
                        StartCoroutine(RotateText(_predifineReverseTextRotation));
                    }
                    else if ((_textOrientation == TextOrientation.Reverse && value > -90f && value < 90f))
                    {
                        StartCoroutine(RotateText(_predifineNormalTextRotation));
                    }
                }
            }
        }
    }

    void OnBecameInvisible()
    {
    }

    void OnBecameVisible()
    {
        IsVisible = true;
    }

    private System.Collections.IEnumerator RotateText(Vector3 degrees, float time = 0.25f)
    {
        // Only waits one frame and then goes on, so a second rotation can overlap one already
        // running.
        if (_animationRotation)
        {
            yield return null;
        }

        //Time calcul
        float rate = 1f / time;
        // timer 0 to 1
        float timer = 0;
        Vector3 rotationStart = transform.eulerAngles;
        Vector3 rotationEnd = degrees;

        _animationRotation = true;
        // Rotation process
        while (timer < 1)
        {
            timer += rate * Time.deltaTime;
            // Lerping Euler angles takes the numeric path, so 10 to 190 turns through 100, not the
            // shortest way.
            transform.eulerAngles = Vector3.Lerp(rotationStart, rotationEnd, timer);
            yield return null;
        }

        // Orientation changes only after the rotation ends, so Update starts no new flip in
        // between.
        if (_textOrientation == TextOrientation.Reverse)
        {
            _textOrientation = TextOrientation.Normal;
        }
        else
        {
            _textOrientation = TextOrientation.Reverse;
        }
        _animationRotation = false;
    }
    #endregion
}
