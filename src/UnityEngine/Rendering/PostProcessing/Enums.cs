using System;
using UnityEngine;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// The event in the frame you want this post-process effect to execute.
    /// </summary>
    public enum PostProcessEvent
    {
        /// <summary>
        /// Use this to process your effect directly over the source texture, before any
        /// transparency is rendered. This will affect opaque objects in the Scene but not
        /// transparent ones. If you use Temporal Antialiasing you should use its upsampling
        /// option instead as it's better optimized.
        /// </summary>
        BeforeTransparent,

        /// <summary>
        /// Use this to process your effect before any other one from the post-processing stack.
        /// This a safe default if you introduce a new effect and you don't know where to put it
        /// on the stack.
        /// </summary>
        BeforeStack,

        /// <summary>
        /// Use this to process your effect after every other builtin effect but before user
        /// effects.
        /// </summary>
        AfterStack
    }

    /// <summary>
    /// Tonemapping is the process of converting from the internal floating-point color range to the
    /// displayable range usually suitable vor monitors. This is generally the last step in the
    /// chain and is recommended if you use effect like bloom. Tonemappers can either be used for
    /// dynamic range conversion or to give a certain look to the image. In this case we strongly
    /// recommend to put the tonemapper in last position (after the <see cref="ColorGrading"/>
    /// effect for example).
    /// </summary>
    public enum Tonemapper
    {
        /// <summary>
        /// Disables tonemapping. Use this if you manually tonemap your images before using the
        /// post-processing stack.
        /// </summary>
        None,

        /// <summary>
        /// A variation of Hable's Uncharted 2 tonemapping curve designed to preserve more contrast
        /// than the original formula. Inputs are linear HDR and outputs are sRGB LDR.
        /// </summary>
        Neutral,

        /// <summary>
        /// Filmic tone-mapping operator designed to replicate the "film-like" properties of ACES.
        /// Inputs are linear HDR and outputs are sRGB LDR.
        /// </summary>
        ACES,

        /// <summary>Custom tonemapping curve defined by the user.</summary>
        Custom
    }

    /// <summary>
    /// Sets the mode used to display overlay's.
    /// </summary>
    public enum DebugOverlay
    {
        /// <summary>
        /// Disables the overlay doesn't show anything.
        /// </summary>
        None,

        /// <summary>
        /// Will overlay the scene's depth buffer.
        /// </summary>
        Depth,

        /// <summary>
        /// Will overlay the packed normals & roughness for visualization. The alpha channel is
        /// returned and hence is blended on top of the scene's alpha buffer.
        /// </summary>
        Normals,

        /// <summary>Will overlay the motion vectors for camera and dynamic objects.</summary>
        MotionVectors,

        /// <summary>
        /// Will overlay any NaN / Negative / Inf on the screen. Black means no issues detected,
        /// red means either INF or NaN, and green means negative values.
        /// </summary>
        NANTracker,

        /// <summary>
        /// Will overlay the result of the Color Blindness Simulation. Useful to preview the result
        /// of the simulation.
        /// </summary>
        ColorBlindnessSimulation,

        /// <summary>
        /// Legacy debug view.
        /// </summary>
        [Obsolete]
        LightingOverdraw,

        /// <summary>
        /// Will overlay the color coded result of the Ambient Occlusion algorithm over the scene.
        /// </summary>
        AmbientOcclusion,

        /// <summary>
        /// Will overlay the low resolution result of the Bloom algorithm over the scene.
        /// </summary>
        BloomBuffer,

        /// <summary>
        /// Will overlay the result of the Bloom algorithm prior to combination with the scene
        /// buffer.
        /// </summary>
        BloomThreshold,

        /// <summary>
        /// Will overlay the result of the Depth of Field algorithm over the scene.
        /// </summary>
        DepthOfField
    }

    /// <summary>
    /// Defines how the Vignette effect should be used.
    /// </summary>
    public enum VignetteMode
    {
        /// <summary>Procedural Vignette.</summary>
        Classic,

        /// <summary>Display a given texture as a vignette.</summary>
        Masked
    }

    /// <summary>
    /// Sets how the eye adaptation and auto exposure texture will be computed and used.
    /// </summary>
    public enum EyeAdaptation
    {
        /// <summary>
        /// Automatic eye adaptation will be animating from the last frame's eye adaptation
        /// texture value to match the current frame scene brightness.
        /// </summary>
        Progressive,

        /// <summary>
        /// Automatic eye adaptation will use a fixed texture value. In that mode the scene
        /// Luminance range setting will be ignored and the precalculated eye adaptation value will
        /// be used instead.
        /// </summary>
        Fixed
    }

    /// <summary>
    /// Sets how the kernels are generated for the Bokeh Depth of Field effect
    /// </summary>
    public enum KernelSize
    {
        /// <summary>Small kernel (7x7)</summary>
        Small,

        /// <summary>Medium kernel (11x11)</summary>
        Medium,

        /// <summary>Large kernel (19x19)</summary>
        Large,

        /// <summary>Very large kernel (37x37)</summary>
        VeryLarge
    };

    /// <summary>
    /// Sets the visualization method to be used when using the in-editor <see cref="Monitor"/>.
    /// </summary>
    public enum MonitorType
    {
        /// <summary>Light Meter.</summary>
        LightMeter,

        /// <summary>Histogram.</summary>
        Histogram,

        /// <summary>Waveform.</summary>
        Waveform,

        /// <summary>Vectorscope.</summary>
        Vectorscope
    };

    /// <summary>
    /// Sets the type of color blindness to simulate.
    /// </summary>
    public enum ColorBlindnessType
    {
        /// <summary>
        /// Simulates green cones (M)
        /// </summary>
        Deuteranopia,

        /// <summary>
        /// Simulates red cones (L)
        /// </summary>
        Protanopia,

        /// <summary>
        /// Simulates blue cones (S)
        /// </summary>
        Tritanopia
    }

    /// <summary>
    /// Color grading mode.
    /// </summary>
    public enum GradingMode
    {
        /// <summary>
        /// The color grading mode assumes all input and output values are SDR (within the [0,1]
        /// range).
        /// </summary>
        LowDefinitionRange,

        /// <summary>
        /// The color grading mode assumes all input and output values may exceed the [0,1] range. This
        /// is often referred to as HDR / Extended Dynamic Range color grading.
        /// </summary>
        HighDefinitionRange,

        /// <summary>
        /// The color grading mode is taken from the tonemapper settings.
        /// </summary>
        External
    }
}
