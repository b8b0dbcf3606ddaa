/*
 * Animates texture sheets by stepping through a list of tiling and offset pairs at a fixed
 * interval. MAwake collects each distinct material of this object's child renderers. MUpdate
 * counts down, and each time the timer runs out it writes the current frame's offset and scale to
 * every collected material, then advances and wraps the frame index.
 */
using UnityEngine;
using System.Collections.Generic;
public class AnimatedTexture : ManagedBehaviour
{
    [System.Serializable]
    public class Frames
    {
        public Vector2 tiling;
        public Vector2 offset;
    }
    public Frames[] frames;
    public float timeBetweenFrames;
    private int _frame;
    private float _timer;
    private List<Material> _materials = new List<Material>();
    public override void MAwake()
    {
        base.MAwake();

        // A timeBetweenFrames of zero or less leaves the timer unarmed, so MUpdate never applies a
        // frame.
        _timer = timeBetweenFrames;

        List<Renderer> renderers = gameObject.transform.GetAllChildRenderers();
        for (int r = 0; r < renderers.Count; ++r)
        {
            for (int m = 0; m < renderers[r].materials.Length; ++m)
            {
                Material mat = renderers[r].materials[m];
                // Renderer.materials gives this renderer's own material instances, so edits stay
                // off the shared asset; a material reached twice is stored once.
                if (!_materials.Contains(mat))
                {
                    _materials.Add(mat);
                }
            }
        }
    }
    public override void MUpdate()
    {
        base.MUpdate();

        // Check for frame change
        if (_timer > 0.0f)
        {
            // ...Count down to next switch
            _timer -= Time.deltaTime;
            if (_timer <= 0.0f)
            {
                // ...Switch!
                for (int i = 0; i < _materials.Count; ++i)
                {
                    // The frame is applied first and then advanced, so the first switch shows
                    // frame 0 one interval after MAwake; with three frames the order is 0, 1, 2,
                    // 0.
                    _materials[i].mainTextureOffset = frames[_frame].offset;
                    _materials[i].mainTextureScale = frames[_frame].tiling;
                }
                
                _frame++;

                // ...Wrap around
                if (_frame > frames.Length - 1)
                {
                    _frame = 0;
                }
                _timer = timeBetweenFrames;
            }
        }
    }
}
