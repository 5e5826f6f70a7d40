/*
 * Builds a popup that shows a title, a URL, a description and a QR code of the URL. CreatePopup
 * creates the object through Utils, places it under the menu manager's parent, fills the texts,
 * colours the title from the style, and renders the QR code into a texture with one pixel per
 * module.
 */
using QRCoder;
using UnityEngine;
using UnityEngine.UI;

public class VtkQRPopup : MonoBehaviour
{
    public enum QRPopupType { web }

    public Text Title;
    public Text Url;
    public Text Description;
    public RawImage QRImage;

    public static VtkQRPopup CreatePopup(QRPopupType pType, string pTitle, string pUrl, string pDesc, Style pStyle)
    {
        GameObject lGo;
        VtkQRPopup lPopup = (VtkQRPopup)Utils.CreateObjectWithInterface("VtkQRPopup", typeof(VtkQRPopup), out lGo);
        lGo.transform.SetParent(BaseApplication.GetInstance().MenuMgr.MenuParent, false);
        lPopup.Title.text = pTitle;
        lPopup.Title.color = pStyle.GetColor(VtkFicheServiceStyle.mainColor);
        lPopup.Url.text = pUrl;
        lPopup.Description.text = pDesc;
        lPopup.QRImage.texture = CreateQRTexture(pUrl);
        return lPopup;
    }

    private static Texture2D CreateQRTexture(string pText)
    {
        QRCodeData lData = new QRCodeGenerator().CreateQrCode(pText, QRCodeGenerator.ECCLevel.M);
        // The module matrix is square, so its row count is both the width and the height of the
        // texture.
        int lSize = lData.ModuleMatrix.Count;
        Texture2D lTexture = new Texture2D(lSize, lSize);
        lTexture.name = "QR";
        for (int y = 0; y < lSize; y++)
        {
            for (int x = 0; x < lSize; x++)
            {
                // Matrix rows run top-down but texture rows run bottom-up, so row y is written to
                // row lSize-1-y; with 21 modules, row 0 goes to pixel row 20. Without this the
                // code would come out upside down.
                lTexture.SetPixel(x, lSize - 1 - y, lData.ModuleMatrix[y][x] ? Color.black : Color.white);
            }
        }
        // In Unity, SetPixel changes are not shown until Apply uploads them.
        lTexture.Apply();
        return lTexture;
    }
}
