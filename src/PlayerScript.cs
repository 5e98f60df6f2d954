using Assembly_CSharp;
using System;
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    public Transform Outer;
    public Transform Inner;

    public float ChompSpeed = 1f; // speed at which the mouth will open and close, used to divide into this part of the game loop
    private float _jumpSpeed = 3.5f; // speed at which the jump arc is run through
    private bool _playerIsJumping = false;
    private float _playerJumpTime = 0f;
    private bool _playerIsBouncing = false;
    private float _playerBounceTime = 0f;

    internal float CurrentJumpHeight { get; set; }
    internal bool PlayerIsJumping { get { return _playerIsJumping; } }

    void Start()
    {

    }

    void Update()
    {
        // pac-man chomps its mouth open and closed constantly -- this utilises location of the player to appear more claustrophobic when moving through the level
        var wholePart = (transform.position.x + transform.position.z) * ChompSpeed;
        // The fraction from 0 to 1 repeats every 1 / ChompSpeed units of x + z travel.
        var fractionalPart = wholePart - Mathf.Floor(wholePart);

        float range = Mathf.Abs(fractionalPart - 0.5f);
        // The angle is 40 - 80 * |f - 0.5|: f = 0.5 gives 40 (fully open), and f = 0 or 1 gives 0
        // (closed).
        var angle = 80 * range;
        angle = 40 - angle;
        // The two halves turn by the same angle in opposite directions.
        Outer.localRotation = Quaternion.Euler(0f, -angle, 0f);
        Inner.localRotation = Quaternion.Euler(0f, angle, 0f);

        if (_playerIsJumping)
        {
            _playerJumpTime += Time.deltaTime;
            // The sine arc peaks at 1 and turns negative after pi / _jumpSpeed seconds, about 0.9
            // s at 3.5; that ends the jump and starts the bounce.
            CurrentJumpHeight = (float)Math.Sin(_playerJumpTime * _jumpSpeed);
            if (CurrentJumpHeight < 0)
            {
                CurrentJumpHeight = 0;
                _playerIsJumping = false;
                _playerIsBouncing = true;
                _playerBounceTime = 0f;
            }
        }
        else
        {
            if (_playerIsBouncing)
            {
                _playerBounceTime += Time.deltaTime;
                // The bounce is a small hop, four times faster than the jump and at most 0.2 high.
                CurrentJumpHeight = (float)Math.Sin(_playerBounceTime * _jumpSpeed * 4) * 0.2f;
                if (CurrentJumpHeight < 0)
                {
                    CurrentJumpHeight = 0;
                    _playerIsBouncing = false;
                }
            }
            else
            {
                CurrentJumpHeight = 0;
            }
        }
    }

    /// <summary>
    /// Ignored while a jump is in progress. A jump during a bounce starts cleanly, because
    /// ResetJump clears the bounce.
    /// </summary>
    internal void Jump(LevelBuilder.LevelTypes currentLevelType)
    {
        if (_playerIsJumping == false)
        {
            ResetJump();
            _playerIsJumping = true;
            _playerJumpTime = 0;
            // SpaceBase uses 1.5, which stretches the arc to about pi / 1.5 = 2.1 s.
            _jumpSpeed = currentLevelType == LevelBuilder.LevelTypes.SpaceBase ? 1.5f : 3.5f;
        }
    }

    /// <summary>
    /// Clears jump and bounce state only; CurrentJumpHeight keeps its value until the next Update.
    /// </summary>
    internal void ResetJump()
    {
        _playerIsJumping = false;
        _playerJumpTime = 0f;
        _playerIsBouncing = false;
        _playerBounceTime = 0f;
    }
}
