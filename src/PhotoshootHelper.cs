/*
 * Renders the assigned camera into an offscreen texture, crops it to the pixels that are not fully
 * transparent, and writes the crop as a PNG into an Icons folder under the persistent data path.
 * Start empties or creates that folder, so it has to run before any save. The S key saves a file
 * named after the current level. Sharing overwrites one fixed file and returns its path.
 */
using System.IO;
using Assets.Scripts;
using UnityEngine;

public enum DistrictTypes
{
    Default,
    Farm,
    Ice,
    Beach,
    City,
    Jungle
}

public class PhotoshootHelper : MonoBehaviour
{
    [SerializeField] private Transform _objectContainer;
    [SerializeField] private Camera _camera;
    [SerializeField] private int _targetWidth = 256;
    [SerializeField] private float _heightToWidth = 0.8f;

    private string SavesPath;

    // Start is called before the first frame update
    void Start()
    {
        SavesPath = Path.Combine(Application.persistentDataPath, "Icons");

        // Every file already in the folder is deleted on each Start, so icons from earlier runs
        // are lost.
        if (Directory.Exists(SavesPath))
        {
            var arr = Directory.GetFiles(SavesPath);

            foreach (var a in arr)
            {
                File.Delete(a);
            }
        }
        else
        {
            Directory.CreateDirectory(SavesPath);
        }
    }

    /// <summary>
    /// Passes each direct child of the container to the callback through SafeInvoke, in index
    /// order. Grandchildren are not visited.
    /// </summary>
    void EnumerateOnChildren(System.Action<Transform> childCallback)
    {
        for (int i = 0; i < _objectContainer.childCount; i++)
        {
            var child = _objectContainer.GetChild(i);
            AnimationUtils.SafeInvoke(childCallback, child);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            SaveScreenshotToFile();
        }
    }

    /// <summary>
    /// Returns a new cropped texture that the caller owns. The render texture and the uncropped
    /// capture are both destroyed here.
    /// </summary>
    Texture2D Screenshot()
    {
        var width = _camera.pixelWidth;
        var height = _camera.pixelHeight;
        RenderTexture rt = new RenderTexture(width, height, 32);

        // Pointing the camera at the render texture before Render sends the frame there instead of
        // to the screen. Making it active lets ReadPixels copy from it.
        _camera.targetTexture = rt;

        Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);

        _camera.Render();

        RenderTexture.active = rt;

        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        screenShot.Apply();

        _camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        // Until the conversion below, the four fields hold min x, min y, max x and max y. The
        // infinities make the first opaque pixel set all four.
        Rect boundingBox = new Rect(float.PositiveInfinity, float.PositiveInfinity, float.NegativeInfinity,
            float.NegativeInfinity);

        var pix = screenShot.GetPixels();

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // GetPixels is row-major starting from the bottom row, so with width 256 the pixel
                // (3, 2) is at index 515.
                var index = x + y * width;

                var col = pix[index];

                if (col.a > 0)
                {
                    if (x < boundingBox.x) boundingBox.x = x;
                    if (y < boundingBox.y) boundingBox.y = y;
                    if (x > boundingBox.width) boundingBox.width = x;
                    if (y > boundingBox.height) boundingBox.height = y;
                }
            }
        }

        // With no opaque pixel the whole frame is kept.
        if (float.IsInfinity(boundingBox.x))
        {
            boundingBox = new Rect(0, 0, width - 1, height - 1);
        }

        // Maximum x becomes a width; 40 to 199 gives 160 columns.
        boundingBox.width = boundingBox.width - boundingBox.x + 1;

        // With 160 columns and a ratio of 0.8 the height becomes 128, counted up from the lowest
        // opaque row and cut at the top of the frame.
        if (_heightToWidth > 0)
        {
            boundingBox.height = Mathf.Min(Mathf.RoundToInt(boundingBox.width * _heightToWidth), height - boundingBox.y);
        }

        var finalTexture = new Texture2D((int)boundingBox.width, (int)boundingBox.height);

        finalTexture.SetPixels(
            screenShot.GetPixels((int)boundingBox.x, (int)boundingBox.y, (int)boundingBox.width, (int)boundingBox.height)
        );

        Destroy(screenShot);

        return finalTexture;
    }

    /// <summary>
    /// The texture is returned without being destroyed. The file is the current level plus .png,
    /// and it replaces any earlier file of that name.
    /// </summary>
    public Texture2D SaveScreenshotToFile()
    {
        var tex = Screenshot();

        byte[] bytes = tex.EncodeToPNG();

        var path = Path.Combine(SavesPath, GameLogic.instance.CurrentLevel + ".png");

        File.WriteAllBytes(path, bytes);

        Debug.Log("Saved !");

        return tex;
    }

    /// <summary>
    /// The texture is destroyed right after encoding, and the file is always share.png, so each
    /// call replaces the previous image.
    /// </summary>
    public string SavePhotoForSharing()
    {
        var tex = Screenshot();
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        var path = Path.Combine(SavesPath, "share.png");
        File.WriteAllBytes(path, bytes);

        Debug.Log("Saved !");

        return path;
    }
}
