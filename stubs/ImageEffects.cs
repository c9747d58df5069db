// Stand-ins for Unity 4's Standard Assets image effects, not the effects themselves: the camera's
// switches and settings that the scripts set. They render nothing.
using UnityEngine;

public class BlurEffect : MonoBehaviour { }

public class Vignetting : MonoBehaviour { }

public class ContrastEnhance : MonoBehaviour { }

public class NoiseEffect : MonoBehaviour
{
    public float grainIntensityMin;
    public float grainIntensityMax;
}

public class Fisheye : MonoBehaviour
{
    public float strengthX;
    public float strengthY;
}
