/*
 * Awake finds children A and B, reparents go under this object and moves it into B's slot in the
 * child order, then loads a 10-byte buffer into a new texture. SaveImage returns a file's full
 * contents. CountDownAndHide counts _int down, resets it and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ImageReadTest : MonoBehaviour
{

    public Text textBox1;
    IEnumerator i;
    void Awake()
    {
        GameObject A = transform.Find("A").gameObject;
        GameObject B = transform.Find("B").gameObject;
        go.transform.SetParent(transform);
        go.transform.SetSiblingIndex(B.transform.GetSiblingIndex());

        byte[] bytes = new byte[10];
        Texture2D t = new Texture2D(0, 0);
        t.LoadImage(bytes);
    }
    public int _int = 10;

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator CountDownAndHide()
    {
        Debug.Log("enter");
        // Starting from 10 the loop runs five times, about 10 seconds, before _int reaches 0.
        while (_int > 0)
        {
            yield return new WaitForSeconds(2f);
            _int = _int - 2;
        }
        _int = 10;
        this.gameObject.SetActive(false);
        Debug.Log("false");
    }

    public byte[] SaveImage(string path)
    {
        using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        using (System.IO.BinaryReader ren = new System.IO.BinaryReader(fs))
        {
            // Reads the whole file in one call, with the stream length cast to int.
            return ren.ReadBytes((int)fs.Length);
        }
    }
    /// <summary>
    /// 读取图片
    /// </summary>
    /// <param name="imgBytesIn">图片字节</param>
    public void ShowImgByByte(byte[] imgBytesIn)
    {
        System.IO.MemoryStream stream = new System.IO.MemoryStream(imgBytesIn);
    }

    public GameObject go;
}
