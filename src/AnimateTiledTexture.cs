using UnityEngine;

class AnimateTiledTexture : MonoBehaviour
{
    public int columns = 2;
    public int rows = 2;
    public float framesPerSecond = 10f;

    // position of current frame in the tile map
    int index;

    void OnEnable()
    {
        // index is incremented before first use, so the first frame drawn is index 1, not 0.
        StartCoroutine(updateTiling());
        // set the tile size of the texture (in UV units), based on the rows and columns
        Vector2 size = new Vector2(1f / columns, 1f / rows);
        // This changes the shared material, so every renderer using it is scaled and animated
        // together.
        GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", size);
    }

    // split into x and y indexes
    System.Collections.IEnumerator updateTiling()
    {
        while (true)
        {
            index++;
            if (index >= rows * columns)
                index = 0;

            // x is the fractional part of index/columns and y is the row. With 2x2, index 3 gives
            // x = 1.5 - 1 = 0.5 and y = 1/2 = 0.5.
            Vector2 offset = new Vector2((float)index / columns - (index / columns), //x index
                                         (float)(index / columns) / rows); //y index

            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
            yield return new WaitForSeconds(1f / framesPerSecond);
        }
    }
}
