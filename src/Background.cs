/*
 * Drives a full-screen background quad. Each frame it scrolls the texture by speed-weighted time
 * and smoothed device tilt, turns tilt changes into blur strength while blur is on, and
 * cross-fades the up/down gradient colors toward random targets. Start keeps the renderer's
 * material as the gameplay reference, shows a copy of it as the working material, and stretches
 * the object down to the camera's bottom edge. GameManager events and the public switch methods
 * change the look through LerpMaterial coroutines, which blend between two materials in unscaled
 * time. The nested color holder alternates its targets between two palettes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine.Assertions;
using UnityRandom = UnityEngine.Random;

using UnityEngine;

public class Background : MonoBehaviour
{
    private Material m_gamePlayMaterial;
    private Material m_workingMaterial;
    private float tiling_x;
    private float tiling_y;
    private float m_accelValX = 0f;
    private float m_accelValY = 0f;
    private float m_accelValXLagged;
    private float m_accelValYLagged;
    private Material m_beforeDieMaterial;

    private TilesManager m_tilesManager;

    private float m_t;

    public float speed = 1f;
    public float strokeSpeed = 1f;

    public Material m_gameOverMaterial;
    public Material m_whiteBgMaterial;
    public Camera m_bgCamera;

    public MeshRenderer m_strokeEdgeLeft;
    public MeshRenderer m_strokeEdgeRight;

    public float m_coloringLenght = 2f;
    public AnimationCurve m_animCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    private ColorData m_colorData;

    public UnityEngine.Color[] m_setOne;
    public UnityEngine.Color[] m_setTwo;

    private new Renderer renderer;

    #region Unity Methods

    /// <summary>
    /// The handlers read materials and color data that Start assigns, so they expect Start to have
    /// run before any of these events fire.
    /// </summary>
    private void Awake()
    {
        renderer = GetComponent<Renderer>();

        GameManager.OnHasLost += () =>
     {
         if (SingletonPerScene<PowerUpManager>.Instance.IsAnyPowerUpActived())
             m_beforeDieMaterial = m_gamePlayMaterial;
         else
             m_beforeDieMaterial = new Material(GetComponent<Renderer>().material);

         // Source and destination are the same material with a 0.01s duration, so this is an
         // almost instant switch to the game-over look.
         StartCoroutine(LerpMaterial(m_gameOverMaterial, m_gameOverMaterial, 0.01f, 0));
         StartCoroutine(GlowManipulation());
     };

        GameManager.OnGameOver += () =>
        {
            // The delay is 0 when returning for a resurrect and 1.2s otherwise.
            StartCoroutine(LerpMaterial(m_gameOverMaterial, m_gamePlayMaterial, 1f, SingletonPerScene<GameManager>.Instance.GameState == E_GameState.Resurrect ? 0 : 1.2f));
        };

        GameManager.OnResurrect += () =>
        {
            StartCoroutine(LerpMaterial(m_gameOverMaterial, m_beforeDieMaterial, 1f, 0.5f));
        };

        GameManager.OnGameRestart += () =>
        {
            // Restart begins a fresh color cycle from the gameplay colors, picks new targets and
            // snaps the working material to those colors.
            m_colorData.m_colorActUp = m_gamePlayMaterial.GetColor("_ColorUp");
            m_colorData.m_colorActDown = m_gamePlayMaterial.GetColor("_ColorDown");
            m_colorData.m_colorT = 0;

            m_colorData.RandomizeColors();

            m_workingMaterial.SetColor("_ColorUp", m_colorData.m_colorActUp);
            m_workingMaterial.SetColor("_ColorDown", m_colorData.m_colorActDown);
            m_workingMaterial.mainTexture = m_gamePlayMaterial.mainTexture;
            StartCoroutine(LerpMaterial(m_gamePlayMaterial, m_workingMaterial, 0.01f, 0f));
        };
    }

    void Start()
    {
        // Seeding raw and lagged values with the same reading makes the first tilt difference
        // zero, so the scene starts without blur.
        m_accelValXLagged = m_accelValX = Input.acceleration.x;
        m_accelValYLagged = m_accelValY = Input.acceleration.y;

        m_tilesManager = GameObject.FindGameObjectWithTag("Tiles").GetComponent<TilesManager>();

        // The untouched tiling is read before the scaling below changes it.
        tiling_x = renderer.material.mainTextureScale.x;
        tiling_y = renderer.material.mainTextureScale.y;

        transform.position = m_bgCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10));

        // The gameplay material is the renderer's own instance; a copy of it becomes the material
        // actually displayed. The game-over asset is cloned so later edits stay off the shared
        // asset.
        m_gamePlayMaterial = GetComponent<Renderer>().material;
        m_workingMaterial = new Material(GetComponent<Renderer>().material);
        m_workingMaterial.name = "workingMat";
        m_gameOverMaterial = new Material(m_gameOverMaterial);

        GetComponent<Renderer>().material = m_workingMaterial;

        // The viewport point (0.5, 0) is the bottom-center of the background camera at depth 10.
        var topRight = m_bgCamera.ViewportToWorldPoint(new Vector3(0.5f, 0f, 10f));
        var oldScale = transform.localScale;

        float height_to_cam_vertical = GetComponent<Renderer>().bounds.min.y;

        // Grows the y scale until the bounds reach that point. Example: bounds.min.y -4, scale y
        // 1, target y -5 gives (-5 - -4) / (-4 / 1) = 0.25, so the scale becomes 1.25.
        transform.localScale += ((topRight.y - height_to_cam_vertical) / (height_to_cam_vertical / transform.localScale.y)) * Vector3.up;

        // The height ratio multiplies the y tiling so the texture repeats more instead of
        // stretching.
        var heightScale = transform.localScale.y / oldScale.y;

        // Example: an aspect of 0.5 gives an x tiling of tiling_x * 13.2.
        GetComponent<Renderer>().material.mainTextureScale = new Vector2(tiling_x * (6.6f / GameManager.CameraAspectRatio()), tiling_y * heightScale);

        // All three materials get the same tiling so lerping between them never blends scale.
        m_workingMaterial.mainTextureScale = m_gamePlayMaterial.mainTextureScale = m_gameOverMaterial.mainTextureScale
             = new Vector2(tiling_x * (6.6f / GameManager.CameraAspectRatio()), tiling_y * heightScale);

        m_colorData = new ColorData(m_gamePlayMaterial.GetColor("_ColorUp"), m_gamePlayMaterial.GetColor("_ColorDown"), m_setOne, m_setTwo);

    }

    public Vector2 PatternScale
    {
        get
        {
            return GetComponent<Renderer>().material.mainTextureScale;
        }
        set
        {
            GetComponent<Renderer>().material.mainTextureScale = value;
        }
    }

    private void LateUpdate()
    {
        float sensitivity = 1.0f;
        float maxTilt = 4.5f;

        // Sensitivity ends near 0.586 and maxTilt near 1.635, so y tilt is scaled by about 7.36,
        // while x is doubled, scaled and clamped to ±0.5.
        sensitivity *= 300.0f / 512.0f;
        maxTilt *= 93.0f / 256.0f;

        // The lagged values trail the smoothed ones at deltaTime * 5. Their gap drives the blur
        // below.
        m_accelValXLagged = Mathf.Lerp(m_accelValXLagged, m_accelValX, Time.deltaTime * 5);
        m_accelValYLagged = Mathf.Lerp(m_accelValYLagged, m_accelValY, Time.deltaTime * 5);
        m_accelValX = Mathf.Lerp(m_accelValX, Mathf.Clamp(Input.acceleration.x * sensitivity * 2, -0.5f, 0.5f), 0.2f);
        m_accelValY = Mathf.Lerp(m_accelValY, Input.acceleration.y * maxTilt * 4.5f, 0.2f);

        // InverseLerp clamps, so t stays in 0..1. Scrolling slows with the tiles and stops when
        // they stop.
        var t = Mathf.InverseLerp(0, m_tilesManager.m_speed, m_tilesManager.m_actSpeed);

        // Repeat keeps the vertical offset in [0, 1) however large m_t grows.
        renderer.material.SetTextureOffset("_MainTex", new Vector2(-m_accelValX * 0.5f, Mathf.Repeat(m_t * speed - m_accelValY, 1f)));
        m_strokeEdgeLeft.material.SetTextureOffset("_MainTex", new Vector2(0, Mathf.Repeat(m_t * strokeSpeed, 1f)));
        m_strokeEdgeRight.material.SetTextureOffset("_MainTex", new Vector2(0, Mathf.Repeat(m_t * strokeSpeed, 1f)));

        // Time advances after the offsets are set, so each frame draws with the previous frame's
        // value.
        m_t += Time.deltaTime * t;

        var diffX = m_accelValXLagged - m_accelValX;
        // At full tile speed the target shifts by 0.3, which keeps a steady vertical blur while
        // moving.
        var diffY = m_accelValYLagged - (m_accelValY - m_tilesManager.m_actSpeed / m_tilesManager.m_speed * .3f);

        // SwitchSlowMotion sets this to 3 or 0, so blur strength is written only while slow motion
        // is on.
        if (renderer.material.GetInt("_BlurPattern") > 0.9)
        {
            renderer.material.SetFloat("_BlurStrengthX", diffX * 0.7f);
            renderer.material.SetFloat("_BlurStrengthY", diffY * 0.7f);
        }

        if (SingletonPerScene<GameManager>.Instance.GameState == E_GameState.Gameplay || SingletonPerScene<GameManager>.Instance.GameState == E_GameState.Pause)
        {
            // With m_coloringLenght 2, one blend takes 2 seconds. At the end, the colors just
            // shown become the new start and fresh targets are chosen.
            m_colorData.m_colorT += Time.deltaTime / m_coloringLenght;
            renderer.material.SetColor("_ColorUp", m_colorData.GetUpColor(m_animCurve.Evaluate(m_colorData.m_colorT)));
            renderer.material.SetColor("_ColorDown", m_colorData.GetDownColor(m_animCurve.Evaluate(m_colorData.m_colorT)));
            if (m_colorData.m_colorT >= 1)
            {
                m_colorData.m_colorT = 0;
                m_colorData.m_colorActUp = renderer.material.GetColor("_ColorUp");
                m_colorData.m_colorActDown = renderer.material.GetColor("_ColorDown");
                m_colorData.RandomizeColors();
            }
        }
    }

    private IEnumerator GlowManipulation()
    {
        // Glow rises to 3.5 in about 0.2s of unscaled time, then falls back in about 0.5s. Lerp
        // clamps the overshooting last step, so it ends exactly on its values.
        float t = 0;
        float glowStart = renderer.material.GetFloat("_Glow");

        while (t <= 1)
        {
            t += Time.unscaledDeltaTime * 5f;
            renderer.material.SetFloat("_Glow", Mathf.Lerp(glowStart, 3.5f, t));
            yield return 0;
        }

        t = 0;

        while (t <= 1)
        {
            t += Time.unscaledDeltaTime * 2;
            renderer.material.SetFloat("_Glow", Mathf.Lerp(3.5f, glowStart, t));
            yield return 0;
        }
    }

    #endregion

    public void SwitchSlowMotion(bool active)
    {
        // The value 3 passes the > 0.9 test in LateUpdate; 0 stops blur updates.
        renderer.material.SetInt("_BlurPattern", (active ? 3 : 0));
    }

    public void SwitchToWhiteBG()
    {
        // Offset and scale are copied so the pattern does not jump. The white texture is set on
        // the working material right away because Material.Lerp blends colors and floats, not
        // textures. When the blend finishes, the renderer holds the new copy.
        var source = m_workingMaterial;

        var whiteBGMat = new Material(m_whiteBgMaterial);
        whiteBGMat.SetTextureOffset("_MainTex", source.mainTextureOffset);
        whiteBGMat.SetTextureScale("_MainTex", source.mainTextureScale);

        m_workingMaterial.mainTexture = whiteBGMat.mainTexture;

        StartCoroutine(LerpMaterial(m_workingMaterial, whiteBGMat, 1, 0));
    }

    public void SwitchToNormalBG()
    {
        var source = m_workingMaterial;

        var normalBGMat = new Material(m_gamePlayMaterial);
        normalBGMat.SetTextureOffset("_MainTex", source.mainTextureOffset);
        normalBGMat.SetTextureScale("_MainTex", source.mainTextureScale);

        m_workingMaterial.mainTexture = normalBGMat.mainTexture;

        StartCoroutine(LerpMaterial(m_workingMaterial, normalBGMat, 1f, 0));
    }

    private IEnumerator LerpMaterial(Material source, Material dest, float duration, float delay)
    {
        // The delay uses scaled time, but the blend uses unscaled time, so it still runs while the
        // game is paused.
        yield return new WaitForSeconds(delay);
        GetComponent<Renderer>().material = source;
        float t = 0;

        while (t <= 1)
        {
            // Example: a duration of 0.01 pushes t past 1 in the first frame, giving a
            // near-instant change.
            t += Time.unscaledDeltaTime / duration;
            GetComponent<Renderer>().material.Lerp(source, dest, t);
            yield return 0;
        }

        // Assigning dest at the end guarantees the final state whatever the last t was.
        GetComponent<Renderer>().material = dest;
    }

    private void InitWithDefaultColors()
    {
        // Two twelve-entry palettes are built from packed 0xRRGGBB values.
        m_setOne = new Color[]
        {
            ColorData.ColorFromInt(0x3D96D4), ColorData.ColorFromInt(0x0093B1), ColorData.ColorFromInt(0x783F6B),
            ColorData.ColorFromInt(0xAA418D), ColorData.ColorFromInt(0xE54072), ColorData.ColorFromInt(0xE94540),
            ColorData.ColorFromInt(0xD16D23), ColorData.ColorFromInt(0xFE7C00), ColorData.ColorFromInt(0xFEC100),
            ColorData.ColorFromInt(0xFFE400), ColorData.ColorFromInt(0x8DBA00), ColorData.ColorFromInt(0x3CA6A0)
        };

        m_setTwo = new Color[]
        {
            ColorData.ColorFromInt(0xABCEF1), ColorData.ColorFromInt(0xADD2E4), ColorData.ColorFromInt(0xA45490),
            ColorData.ColorFromInt(0xD673B7), ColorData.ColorFromInt(0xF578A6), ColorData.ColorFromInt(0xF86E70),
            ColorData.ColorFromInt(0xE69B5F), ColorData.ColorFromInt(0xFFAA42), ColorData.ColorFromInt(0xFFDA5A),
            ColorData.ColorFromInt(0xFFED70), ColorData.ColorFromInt(0xBADC74), ColorData.ColorFromInt(0x93C4C1)
        };
    }

    private class ColorData
    {
        public float m_colorT;
        public Color m_colorActUp;
        public Color m_colorActDown;
        public Color m_colorTargetUp;
        public Color m_colorTargetDown;
        public Color[] m_setOne;
        public Color[] m_setTwo;

        /// <summary>
        /// The constructor picks one palette at a 50/50 chance and takes its first entry as the up
        /// target. RandomizeColors then moves that to the down target and draws a new up target
        /// from the other palette. Both palettes need at least one entry.
        /// </summary>
        public ColorData(Color colorActUp, Color colorActDown, Color[] setOne, Color[] setTwo)
        {
            m_setOne = setOne;
            m_setTwo = setTwo;
            m_colorT = 0;
            m_colorActUp = colorActUp;
            m_colorActDown = colorActDown;
            var rand = new System.Random();
            Color[] colorsToTarget = rand.Next(0, 100) >= 50 ? m_setOne : m_setTwo;
            m_colorTargetUp = colorsToTarget[0];
            RandomizeColors();
        }

        public Color GetDownColor(float val)
        {
            return Color.Lerp(m_colorActDown, m_colorTargetDown, val);
        }

        public Color GetUpColor(float val)
        {
            return Color.Lerp(m_colorActUp, m_colorTargetUp, val);
        }

        /// <summary>
        /// Alpha is left at the Color constructor's 1. Example: 0xFF8000 gives r 1, g about 0.502,
        /// b 0.
        /// </summary>
        public static Color ColorFromInt(uint val)
        {
            uint r, g, b;
            r = (val & 0xFF0000) >> 16;
            g = (val & 0xFF00) >> 8;
            b = (val & 0xFF);
            return new Color(r / 255f, g / 255f, b / 255f);
        }

        /// <summary>
        /// The previous up target always becomes the down target. If the up target matches a setOne
        /// entry on rgb, the next up comes from setTwo, otherwise from setOne, so the targets
        /// alternate palettes. FirstOrDefault returns all-zero when nothing matches, so a black
        /// setOne entry also reads as not found.
        /// </summary>
        public void RandomizeColors()
        {
            //color UP
            if (!IsColorZero(m_setOne.FirstOrDefault(v => Mathf.Approximately(v.r, m_colorTargetUp.r) && Mathf.Approximately(v.g, m_colorTargetUp.g) && Mathf.Approximately(v.b, m_colorTargetUp.b))))
            {
                m_colorTargetDown = m_colorTargetUp;
                m_colorTargetUp = m_setTwo[UnityEngine.Random.Range(0, m_setTwo.Length)];
            }
            else
            {
                m_colorTargetDown = m_colorTargetUp;
                m_colorTargetUp = m_setOne[UnityEngine.Random.Range(0, m_setOne.Length)];
            }
        }

        bool IsColorZero(Color c)
        {
            return Mathf.Approximately(c.r, 0f) && Mathf.Approximately(c.g, 0f) && Mathf.Approximately(c.b, 0f);
        }
    }

}
