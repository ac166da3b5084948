using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A camera that shoots its part of the scene, with its display canvas (backing, name, logo) laid over it, into a
/// texture when asked. The camera renders at the end of the frame it was asked in; the texture is handed over on
/// the next frame, and kept until Release.
/// </summary>
public class ScreenshotCamera : MonoBehaviour
{
    [SerializeField] Camera m_camera;
    public Canvas m_displayCanvas;

    RenderTexture m_texture;

    public Camera Cam
    {
        get { return m_camera; }
    }

    public void TakeScreenie(Action<RenderTexture> onComplete)
    {
        StopAllCoroutines();
        if (m_texture == null)
        {
            m_texture = new RenderTexture(UI.SCREENSHOT_RESOLUTION, UI.SCREENSHOT_RESOLUTION, 16, RenderTextureFormat.ARGB32);
        }
        m_camera.targetTexture = m_texture;
        m_camera.enabled = true;
        StartCoroutine(SequenceScreenie(onComplete));
    }

    IEnumerator SequenceScreenie(Action<RenderTexture> onComplete)
    {
        yield return new WaitForEndOfFrame();
        m_camera.enabled = false;
        yield return null;
        if (onComplete != null)
        {
            onComplete(m_texture);
        }
    }

    public void Release()
    {
        StopAllCoroutines();
        m_camera.enabled = false;
        m_camera.targetTexture = null;
        if (m_texture != null)
        {
            m_texture.Release();
            m_texture = null;
        }
    }
}
