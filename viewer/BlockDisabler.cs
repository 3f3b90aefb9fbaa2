using UnityEngine;
using System;

/// Disable parenting gameobject to save Draw calls.
/// Block.cs must contain this script with "No Parent Object"
public class BlockDisabler : MonoBehaviour
{
    #region Private Properties
    enum VisibleState
    {
        Visible,
        Invisible,
        Neutral
    };

    VisibleState _visibleState;
    Block _block;

    // To save important informations
    string _currentFloor;
    #endregion

    #region Public Properties
    // Needed to Enable/disable visible effect script
    public bool IsVisible {
        get; private set;
    }

    // All childs wich contains visual affect
    public GameObject[] Childs;
    #endregion

    #region Unity Methods
    private void Start()
    {
        _block = GetComponent<Block>();
        _currentFloor = _block.RefBuilding.CurrentFloor;
        _visibleState = VisibleState.Visible;
    }

    void Update()
    {
        // If we change floor, everything is gone
        if (_currentFloor != _block.RefBuilding.CurrentFloor)
        {
            _currentFloor = _block.RefBuilding.CurrentFloor;
            IsVisible = false;
            _visibleState = VisibleState.Invisible;
        }

        // Check if block become visible
        if (!IsVisible && renderer.isVisible && _block.IsOnCurrentFloor())
        {
            _visibleState = VisibleState.Visible;
            IsVisible = true;
        }
        // Check if block become invisible
        else if (IsVisible)
        {
            if (!renderer.isVisible || !_block.IsOnCurrentFloor())
            {
                IsVisible = false;
                _visibleState = VisibleState.Invisible;
            }
        }

        // Disable children renderer only if next state is different from enabled
        if (_visibleState != VisibleState.Neutral && Childs != null)
        {
            SetEnable(IsVisible);
            _visibleState = VisibleState.Neutral;
        }
    }
    #endregion

    #region Private Methods
    // Set renderer, script or both to active or not
    private void SetEnable(bool enable)
    {
        // Hide/show entire object on parent
        if (Childs != null)
        {
            foreach (GameObject child in Childs)
            {
                child.SetActive(enable);
            }
        }
    }
    #endregion
}
