/*
 * Builds and drives a detail card for one service node. Two enumeration classes list the data keys
 * the card reads and the style entries it applies. The component fills text blocks, service and
 * equipment grids, availability and media from the node. Init must run first: it fills content,
 * applies styles, wires the tab buttons and starts an initial Resize. After that, OnOpen, Resize
 * and OnClose run as coroutines. Tab visibility, the selected tab index and whether images exist
 * are shared state that SetBorders, OnTabsButtonClick and the two resize layouts all read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static AvailablityModule;
using static GridUtils;
using static VertikalMenuManager;

/// <summary>
/// Declares the data fields a service card can read; each static instance pairs a key name with its
/// expected InfosType and a description, and the card indexes CurrentData.ContentNode with each
/// entry's Value.
/// </summary>
public class VtkFicheServiceData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }
    public override string GetRefClassName()
    {
        return "VtkFicheService";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public VtkFicheServiceData(string name, InfosType type, string desc, InfosEnum parent = null) : base(name, type, desc, Template.Vertikal, parent) { }
    #region Tab 1
    static public VtkFicheServiceData DescriptionCard = new VtkFicheServiceData("description", InfosType.String, "Description du parcours");
    static public VtkFicheServiceData city = new VtkFicheServiceData("city", InfosType.String, "Ville du service");
    static public VtkFicheServiceData postal = new VtkFicheServiceData("postal", InfosType.String, "Code postale de la ville du service");
    static public VtkFicheServiceData address = new VtkFicheServiceData("address", InfosType.String, "Adresse du service, complète si les champs 'city' et 'postal' sont remplis, numéro et rue sinon");
    static public VtkFicheServiceData TypeCard = new VtkFicheServiceData("type", InfosType.String, "Type de service, affiché sous le nom et la ville");
    static public VtkFicheServiceData web = new VtkFicheServiceData("web", InfosType.String, "Url du site web lié au service");
    static public VtkFicheServiceData phone = new VtkFicheServiceData("phone", InfosType.String, "Numéro(s) de téléphone lié au service");
    static public VtkFicheServiceData opening = new VtkFicheServiceData("opening", InfosType.String, "Ouverture du service");
    static public VtkFicheServiceData prices = new VtkFicheServiceData("prices", InfosType.String, "Prix du service");
    static public VtkFicheServiceData languages = new VtkFicheServiceData("languages", InfosType.StringArray, "Langues parlées");
    static public VtkFicheServiceData service = new VtkFicheServiceData("service", InfosType.StringArray, "Services");
    static public VtkFicheServiceData equipment = new VtkFicheServiceData("equipment", InfosType.StringArray, "Equipements");
    static public VtkFicheServiceData Images = new VtkFicheServiceData("images", InfosType.ImageArray, "Urls des images");
    /// <summary>
    /// SetImages keeps only entries whose media type is Image; other media in this array are
    /// ignored.
    /// </summary>
    static public VtkFicheServiceData Medias = new VtkFicheServiceData("medias", InfosType.NodeArray, "Listes des médias liés au poi, seule la première image est affiché pour le moment");
    static public VtkFicheServiceData notation = new VtkFicheServiceData("notation", InfosType.Integer, "Notation du service (les étoiles pour un hôtel par exemple)");
    #endregion
}

/// <summary>
/// Declares the colours and icons the card styles itself with; names are prefixed with the class
/// name, and they are read through the Style passed to Init.
/// </summary>
public class VtkFicheServiceStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "VtkFicheService";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public VtkFicheServiceStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Vertikal) { }
    static public VtkFicheServiceStyle mainColor = new VtkFicheServiceStyle("VtkFicheService_mainColor", InfosType.Color, "Couleur principale de la fiche");
    static public VtkFicheServiceStyle secondaryColor = new VtkFicheServiceStyle("VtkFicheService_secondaryColor", InfosType.Color, "Couleur secondaire de la fiche");
    static public VtkFicheServiceStyle availabilityColorOpen = new VtkFicheServiceStyle("VtkFicheService_availabilityColorOpen", InfosType.Color, "Couleur de la disponibilité quand le service est ouvert");
    static public VtkFicheServiceStyle availabilityColorClose = new VtkFicheServiceStyle("VtkFicheService_availabilityColorClose", InfosType.Color, "Couleur de la disponibilité quand le service est fermé");
    static public VtkFicheServiceStyle cityIcon = new VtkFicheServiceStyle("VtkFicheService_cityIcon", InfosType.Image, "Icône de l'adresse");
    static public VtkFicheServiceStyle description_phone = new VtkFicheServiceStyle("VtkFicheService_description_phone", InfosType.Image, "Icône du téléphone");
    static public VtkFicheServiceStyle description_web = new VtkFicheServiceStyle("VtkFicheService_description_web", InfosType.Image, "Icône du site web");
    static public VtkFicheServiceStyle description_opening = new VtkFicheServiceStyle("VtkFicheService_description_opening", InfosType.Image, "Icône de l'ouverture");
    static public VtkFicheServiceStyle description_prices = new VtkFicheServiceStyle("VtkFicheService_description_prices", InfosType.Image, "Icône des prix");
    static public VtkFicheServiceStyle description_language = new VtkFicheServiceStyle("VtkFicheService_description_language", InfosType.Image, "Icône des langues parlées");
    static public VtkFicheServiceStyle dispoIcon = new VtkFicheServiceStyle("VtkFicheService_dispoIcon", InfosType.Image, "Icône de la disponibilité");
    static public VtkFicheServiceStyle noMediaImage = new VtkFicheServiceStyle("VtkFicheService_noMediaImage", InfosType.Image, "Image affichée sans média");
}

/// <summary>
/// Init must be called before OnOpen, Resize or any click handler, because each of them reads
/// currentStyle, CurrentData and RectTr, which are set there.
/// </summary>
public class VtkFicheService : MonoBehaviour, IMenu<VtkFicheServiceStyle, VtkFicheServiceData>, IResizable
{
    /// <summary>
    /// Fixed width in pixels given to every service or equipment grid cell; the cell height is
    /// measured per grid instead.
    /// </summary>
    private const int cCellWidth = 220;
    /// <summary>
    /// Total horizontal width shared by the three underline pieces; SetBorders divides it by the
    /// number of visible tabs.
    /// </summary>
    private const int tabButtonsZoneWidth = 950;
    /// <summary>
    /// Every colour and sprite lookup in this component goes through this style, so Init sets it
    /// before any styling call.
    /// </summary>
    Style currentStyle;
    #region UI element
    [Header("Text elements")]
    public Text TitleTxt;
    public Text TypeTxt;
    public Text CityTxt;
    public Text DispoTxt;
    public Text DescriptionTxt;
    public Text PhoneTxt;
    public Text OpeningTxt;
    public Text PricingTxt;
    public Text LanguagesTxt;

    [Header("Bloc elements")]
    public GameObject CityBloc;
    public GameObject TypeBloc;
    public GameObject DispoBloc;
    public GameObject PhoneBloc;
    public GameObject WebBloc;
    public GameObject OpeningBloc;
    public GameObject PricingBloc;
    public GameObject LanguagesBloc;
    public GameObject ServicesBloc;
    public GameObject EquipmentBloc;

    [Header("Tabs")]
    public Button[] TabsButton;
    public GameObject[] TabsContent;

    [Header("Other elements")]
    public Button SwitchMap;
    public Button WebButton;
    public RectTransform servicesGrid;
    public RectTransform servicesEquipmentSeparator;
    public RectTransform equipmentsGrid;
    public RectTransform tabs;
    public RectTransform mediaView;
    #endregion

    #region Styled elements
    [Header("Elements to stylized")]
    public Image AdressIcon;
    public Image PhoneIcon;
    public Image WebIcon;
    public Image OpeningIcon;
    public Image PricingIcon;
    public Image LanguagesIcon;
    public Image DispoIcon;
    public Image[] imageWithMainColor;
    public Image[] imageWithSecondaryColor;
    #endregion

    #region Border image
    [Header("Border image")]
    public RectTransform border_bottomLeft;
    public RectTransform border_top;
    public RectTransform border_bottomRight;

    /// <summary>
    /// Slot the underline is drawn under, kept so Resize can redraw the borders after tab
    /// visibility changes.
    /// </summary>
    private int currentTab;
    #endregion

    /// <summary>
    /// Cleared by SetImages when the node has no image media; ResizeWithMap uses it to keep the
    /// media tab hidden.
    /// </summary>
    private bool mediasExists = true;

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup => false;

    /// <summary>
    /// Counts tab buttons whose own active flag is set, ignoring parent activity; SetBorders
    /// divides the underline width by this value.
    /// </summary>
    private int activeTabs
    {
        get
        {
            int number = 0;
            for (int i = 0; i < TabsButton.Length; i++)
            {
                number += TabsButton[i].gameObject.activeSelf ? 1 : 0;
            }
            return number;
        }
    }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        // Starts fully transparent; OnOpen fades the canvas group up to 1.
        GetComponent<CanvasGroup>().alpha = 0;
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        currentStyle = pStyle;
        RectTr.SetParent(pParent);
        // Stretches the card over its parent by anchoring to the parent's corners with zero
        // offsets.
        RectTr.anchorMin = Vector2.zero;
        RectTr.anchorMax = Vector2.one;
        RectTr.offsetMax = Vector2.zero;
        RectTr.offsetMin = Vector2.zero;
        // Must run before the first OnTabsButtonClick, because hiding tab 1 here changes
        // activeTabs and therefore the border widths.
        if (SetServicesAndEquipments() == false)
            TabsButton[1].gameObject.SetActive(false);

        SetStyles();
        SetAvailablity();
        SetImages();
        SetInfos();

        for (int i = 0; i < TabsButton.Length; i++)
        {
            // Copies the index so each listener keeps its own value; a C# for loop shares one
            // variable across iterations, so capturing i would give every button the final count.
            int tempI = i;
            TabsButton[i].onClick.AddListener(() => OnTabsButtonClick(tempI));
        }
        // Selects the first tab so the panels, fonts and underline start out consistent.
        OnTabsButtonClick(0);
        // After map navigation switches, the labels are rebuilt, which also refreshes the switch
        // button text for the current size.
        SwitchMap.onClick.AddListener(() =>
        {
            (BaseApplication.GetInstance().MenuMgr as VertikalMenuManager).SwitchMapNavigation();
            UpdateLanguages();
        });

        // Lays out immediately for the manager's current size, with zero animation duration.
        StartCoroutine(Resize((BaseApplication.GetInstance().MenuMgr as VertikalMenuManager).CurrentSize, 0));
        UpdateLanguages();
    }

    /// <summary>
    /// Shows only the chosen content panel, restyles every button as selected or not, then
    /// positions the underline.
    /// </summary>
    private void OnTabsButtonClick(int tabIndex)
    {
        // Only the first three panels are toggled, even if more are assigned.
        for (int i = 0; i < TabsContent.Length && i < 3; i++)
        {
            TabsContent[i].SetActive(i == tabIndex);
        }

        for (int i = 0; i < TabsButton.Length; i++)
        {
            TabsButton[i].GetComponentInChildren<Text>().font = i == tabIndex ? Resources.Load<Font>("Fonts/Roboto-Bold") : Resources.Load<Font>("Fonts/Roboto-Light");
            TabsButton[i].GetComponentInChildren<Text>().color = i == tabIndex ? currentStyle.GetColor(VtkFicheServiceStyle.mainColor) : currentStyle.GetColor(VtkFicheServiceStyle.secondaryColor);
            Style.ApplyOnText(i == tabIndex ? "Fiche_TabButtonSelected" : "Fiche_TabButton", TabsButton[i].GetComponentInChildren<Text>());
        }

        // With only two visible tabs, tab 2 sits in the second slot, so the underline goes to slot
        // 1; for example, with tabs 0 and 2 visible, 950 / 2 = 475, the left piece is 475 and the
        // right piece is 0.
        if (activeTabs == 2 && tabIndex == 2)
            tabIndex = 1;
        SetBorders(tabIndex);
    }

    /// <summary>
    /// Sizes the three underline pieces so the top piece sits over the selected slot: the left
    /// piece covers the slots before it, the top piece one slot and the right piece the rest. With
    /// three tabs and slot 1, integer division gives sizeX = 950 / 3 = 316, so left is 316, top is
    /// 316 and right is 950 - 316 - 316 = 318; the rounding remainder goes to the right piece.
    /// </summary>
    private void SetBorders(int selectedButton)
    {
        currentTab = selectedButton;
        int sizeX = tabButtonsZoneWidth / activeTabs;
        border_bottomLeft.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeX * selectedButton);
        border_top.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeX);
        border_bottomRight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tabButtonsZoneWidth - sizeX * selectedButton - sizeX);
    }

    /// <summary>
    /// Fills both grids and shows the separator only when both have items; it returns whether at
    /// least one grid has content, which Init uses to decide whether tab 1 stays visible.
    /// </summary>
    private bool SetServicesAndEquipments()
    {
        bool hasServices = SetGridInfos(servicesGrid, VtkFicheServiceData.service, ServicesBloc);
        bool hasEquipments = SetGridInfos(equipmentsGrid, VtkFicheServiceData.equipment, EquipmentBloc);
        servicesEquipmentSeparator.gameObject.SetActive(hasServices & hasEquipments);
        LayoutRebuilder.MarkLayoutForRebuild(ServicesBloc.GetComponent<RectTransform>());
        LayoutRebuilder.MarkLayoutForRebuild(EquipmentBloc.GetComponent<RectTransform>());
        return hasServices || hasEquipments;
    }

    /// <summary>
    /// Builds a grid of cells for a string-array field; when the field has no entries it hides
    /// blocRef and returns false. All cells in one grid share a single height: the tallest
    /// preferred text height among the items, with a floor of 20.
    /// </summary>
    private bool SetGridInfos(RectTransform grid, VtkFicheServiceData data, GameObject blocRef)
    {
        List<string> items = new();
        // Each entry is cast to string, so the field is expected to hold only strings.
        for (int i = 0; i < CurrentData.ContentNode[data.Value].Count; i++)
        {
            items.Add((string)CurrentData.ContentNode[data.Value][i]);
        }

        if (items.Count == 0) //the grid should not be displayed
        {
            blocRef.SetActive(false);
            return false;
        }

        // The prefab's width is set to the cell width before measuring, so the text generation
        // settings below use the final width.
        GameObject cell = Resources.Load<GameObject>("VtkInfoItem");

        (cell.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cCellWidth);

        //Compute the cell's height depending on the longest text element:
        Text t = cell.GetComponentInChildren<Text>();
        // Applies the cells' text style before measuring so that the measured heights use the
        // displayed font settings.
        Style.ApplyOnText("Fiche_ServiceEquipement", t);
        TextGenerationSettings settings = t.GetGenerationSettings(t.rectTransform.rect.size);
        TextGenerator generator = new TextGenerator();
        // The 20-pixel floor keeps cells visible even when every item measures shorter.
        int maxheight = 20;
        for (int i = 0; i < items.Count; i++)
        {
            int height = Mathf.CeilToInt(generator.GetPreferredHeight(items[i], settings));
            if (height > maxheight)
                maxheight = height;
        }

        GridParameters gParams = new GridParameters(new Vector2(cCellWidth, maxheight), new Vector2(20, 25), 4, new Vector4(0, 0, 30, 0));
        // The row count is the item count divided by the column count, rounded up; it becomes rows
        // × cell height + (rows − 1) × vertical spacing + padding.z. For example, 6 items in 4
        // columns with 20-high cells, 25 spacing and 30 padding give 2 rows and 2 × 20 + 25 + 30 =
        // 95.
        int gridHeight = (items.Count + gParams.columnCount - 1) / gParams.columnCount;
        gridHeight = Mathf.CeilToInt(gridHeight * gParams.cellSize.y + (gridHeight - 1) * gParams.spacing.y + gParams.padding.z);
        // The grid is never smaller than one cell height.
        gridHeight = Mathf.Max(gridHeight, maxheight);
        grid.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, gridHeight);

        // One position per item, in the same order as items.
        List<Vector2> cellPosition = GetPositionForItems(items.Count, gParams);

        Color currentColor = currentStyle.GetColor(VtkFicheServiceStyle.mainColor);
        for (int i = 0; i < items.Count; i++) //create cells
        {
            // Each cell is a fresh instance parented to the grid and sized explicitly from the
            // grid parameters.
            RectTransform cellRect = Instantiate(cell).GetComponent<RectTransform>();
            cellRect.SetParent(grid);
            cellRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, gParams.cellSize.x);
            cellRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, gParams.cellSize.y);
            cellRect.anchoredPosition3D = cellPosition[i];
            cellRect.GetComponentInChildren<Text>().text = items[i];
            cellRect.GetComponentInChildren<Image>().color = currentColor;
            LayoutRebuilder.MarkLayoutForRebuild(cellRect);
        }
        LayoutRebuilder.MarkLayoutForRebuild(grid);
        return true;
    }

    /// <summary>
    /// Shows today's open, closed or unknown status from the availability module; the bloc is
    /// hidden when the module is absent, when it returns no infos for this node, or when it has no
    /// entry for today.
    /// </summary>
    private void SetAvailablity()
    {
        if (BaseApplication.GetModule(out AvailablityModule dispoMod))
        {
            AvailableInfos availableInfos = dispoMod.GetAvailablity(CurrentData);
            if (availableInfos != null)
            {
                Style.ApplyOnText("Fiche_Dispo", DispoTxt);
                // Keys are local dates formatted as year-month-day, so the lookup follows the
                // device clock and time zone.
                string today = System.DateTime.Now.ToString("yyyy-MM-dd");
                if (availableInfos.statusByDate.ContainsKey(today))
                {
                    switch (availableInfos.statusByDate[today])
                    {
                        case AvailablityModule.Status.Open:
                            DispoIcon.color = currentStyle.GetColor(VtkFicheServiceStyle.availabilityColorOpen);
                            DispoTxt.text = "Ouvert";
                            break;
                        case AvailablityModule.Status.Close:
                            DispoIcon.color = currentStyle.GetColor(VtkFicheServiceStyle.availabilityColorClose);
                            DispoTxt.text = "Fermé";
                            break;
                        case AvailablityModule.Status.Unknown:
                            DispoIcon.color = Color.black;
                            DispoTxt.text = "-";
                            break;
                        // Any other status leaves the icon colour and the text as they were.
                        default:
                            break;
                    }
                }
                else
                {
                    DispoBloc.gameObject.SetActive(false);
                }
            }
            else
            {
                DispoBloc.gameObject.SetActive(false);
            }
        }
        else
        {
            DispoBloc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Collects the image media from the node's medias array and hands them to the viewer and
    /// paging control; with none, the viewer is hidden and mediasExists is cleared so the map
    /// layout keeps the media tab hidden.
    /// </summary>
    private void SetImages()
    {
        List<MediaInfo> mediasInfo = new List<MediaInfo>();
        if (CurrentData.ContentNode[VtkFicheServiceData.Medias.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[VtkFicheServiceData.Medias.Value].Count; i++)
            {
                MediaInfo media = new MediaInfo(CurrentData.ContentNode[VtkFicheServiceData.Medias.Value][i]);
                if (media.type == MediaInfo.MediaType.Image)
                    mediasInfo.Add(media);
            }
        }

        // Expects a direct child named MediaViewer under this card's transform.
        GameObject mediaViewer = RectTr.Find("MediaViewer").gameObject;
        if (mediasInfo.Count != 0)
        {
            mediaViewer.SetActive(true);
            mediaViewer.GetComponent<VtkMediaViewer>().Init(mediasInfo);
            // Paging gets one page per image.
            mediaViewer.GetComponentInChildren<VtkPaging>().SetPages(mediaViewer.transform as RectTransform, GetComponentInChildren<ScrollRect>(),
                                                                     mediasInfo.Count, currentStyle.GetColor(VtkFicheServiceStyle.mainColor), Color.white);
        }
        else
        {
            mediaViewer.SetActive(false);
            mediasExists = false;
        }
    }

    /// <summary>
    /// Fills each text block from the node and hides blocks whose value is empty; the title comes
    /// from the node name rather than from a content field.
    /// </summary>
    private void SetInfos()
    {
        SetInfo(CurrentData.Name, TitleTxt.gameObject, TitleTxt);
        SetInfo(VtkFicheServiceData.TypeCard, TypeBloc, TypeTxt);
        SetInfo(VtkFicheServiceData.address, CityBloc, CityTxt);
        SetInfo(VtkFicheServiceData.DescriptionCard, DescriptionTxt.gameObject, DescriptionTxt);
        SetInfo(VtkFicheServiceData.phone, PhoneBloc, PhoneTxt);
        SetInfo(VtkFicheServiceData.opening, OpeningBloc, OpeningTxt);
        SetInfo(VtkFicheServiceData.prices, PricingBloc, PricingTxt);
        SetInfo(VtkFicheServiceData.languages, LanguagesBloc, LanguagesTxt);
        SetWeb();
    }

    /// <summary>
    /// The web button opens a QR popup for the url only when the field is non-empty; otherwise the
    /// whole web bloc is hidden.
    /// </summary>
    private void SetWeb()
    {

        string web = (string)CurrentData.ContentNode[VtkFicheServiceData.web.Value];
        if (!string.IsNullOrEmpty(web))
        {
            WebButton.onClick.AddListener(() => VtkQRPopup.CreatePopup(VtkQRPopup.QRPopupType.web, CurrentData.Name, web, "", currentStyle));
        }
        else
        {
            WebBloc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Renders a field that may be an array or a single string. When it has elements they are
    /// joined with " - ", so ["fr", "en"] becomes "fr - en". Otherwise the node is read as one
    /// string and passed to the string overload, which hides the bloc when that string is empty.
    /// </summary>
    private void SetInfo(VtkFicheServiceData data, GameObject bloc, Text txt)
    {
        if (CurrentData.ContentNode[data.Value].Count > 0)
        {
            bloc.SetActive(true);
            string texte = "";
            for (int i = 0; i < CurrentData.ContentNode[data.Value].Count; i++)
            {
                if (i != 0)
                {
                    texte += " - ";
                }
                texte += (string)CurrentData.ContentNode[data.Value][i];
            }
            txt.text = texte;
        }
        else
        {
            SetInfo((string)CurrentData.ContentNode[data.Value], bloc, txt);
        }
    }
    /// <summary>
    /// Shows the bloc with the text when data is non-empty, and hides it for null or empty strings.
    /// </summary>
    private void SetInfo(string data, GameObject bloc, Text txt)
    {
        if (!string.IsNullOrEmpty(data))
        {
            bloc.SetActive(true);
            txt.text = data;
        }
        else
        {
            bloc.SetActive(false);
        }
    }

    /// <summary>
    /// Images in the two colour arrays are only recoloured and keep their existing sprites, while
    /// each info icon gets the main colour and its own sprite from the style.
    /// </summary>
    private void SetStyles()
    {
        for (int i = 0; i < imageWithMainColor.Length; i++)
            SetStyle(imageWithMainColor[i], VtkFicheServiceStyle.mainColor, null, false);

        for (int i = 0; i < imageWithSecondaryColor.Length; i++)
            SetStyle(imageWithSecondaryColor[i], VtkFicheServiceStyle.secondaryColor, null, false);

        SetStyle(AdressIcon, VtkFicheServiceStyle.mainColor, VtkFicheServiceStyle.cityIcon);
        SetStyle(PhoneIcon, VtkFicheServiceStyle.mainColor, VtkFicheServiceStyle.description_phone);
        SetStyle(WebIcon, VtkFicheServiceStyle.mainColor, VtkFicheServiceStyle.description_web);
        SetStyle(OpeningIcon, VtkFicheServiceStyle.mainColor, VtkFicheServiceStyle.description_opening);
        SetStyle(PricingIcon, VtkFicheServiceStyle.mainColor, VtkFicheServiceStyle.description_prices);
        SetStyle(LanguagesIcon, VtkFicheServiceStyle.mainColor, VtkFicheServiceStyle.description_language);
        SetStyle(DispoIcon, VtkFicheServiceStyle.mainColor, VtkFicheServiceStyle.dispoIcon);

        mediaView.GetComponent<Image>().sprite = currentStyle.GetSprite(VtkFicheServiceStyle.noMediaImage);

        SwitchMap.image.color = currentStyle.GetColor(VtkFicheServiceStyle.mainColor);
        // This icon comes from the list card's style entries, not from this card's own set.
        SwitchMap.transform.Find("Icon").GetComponent<Image>().sprite = currentStyle.GetSprite(VtkFicheListStyle.switchMapIcon);
        Style.ApplyOnText("FicheList_buttons", SwitchMap.GetComponentInChildren<Text>());

        Style.ApplyOnText("Fiche_Title", TitleTxt);
        Style.ApplyOnText("Fiche_Type", TypeTxt);
        Style.ApplyOnText("Fiche_City", CityTxt);
        Style.ApplyOnText("Fiche_Infos", DescriptionTxt);
        Style.ApplyOnText("Fiche_Infos", PhoneTxt);
        Style.ApplyOnText("Fiche_Infos", OpeningTxt);
        Style.ApplyOnText("Fiche_Infos", PricingTxt);
        Style.ApplyOnText("Fiche_Infos", LanguagesTxt);
    }

    /// <summary>
    /// With setIcon false the sprite is left untouched, and with setIcon true and no iconRef the
    /// sprite is cleared; in every case the colour is applied.
    /// </summary>
    private void SetStyle(Image icon, VtkFicheServiceStyle color, VtkFicheServiceStyle iconRef = null, bool setIcon = true)
    {
        if (setIcon)
        {
            if (iconRef != null)
                icon.sprite = currentStyle.GetSprite(iconRef);
            else
                icon.sprite = null;
        }
        icon.color = currentStyle.GetColor(color);
    }

    /// <summary>
    /// Shows this node and its parent in the 3D display, switches the map label to detail mode and
    /// centres the camera, then fades the card in over 0.15 s.
    /// </summary>
    public IEnumerator OnOpen()
    {
        BaseApplication.GetInstance().Disp3D.ShowData(CurrentData);
        // The parent is looked up by the url with its last segment removed, so "a/b/c" gives
        // "a/b"; a null result is skipped.
        DataNode parentData = DataManager.GetInstance().GetNode(CurrentData.Url.Substring(0, CurrentData.Url.LastIndexOf('/')));
        if (parentData != null)
            BaseApplication.GetInstance().Disp3D.ShowData(parentData);
        CurrentData.MapObject?.SetMode((int)POI.LabelMode.detail);
        VertikalMenuManager.CenteringCamera(CurrentData);

        UIAnim_Group anim = new UIAnim_Group();
        anim.AddAnimation(new UIAnim_ChangeAlphaGroup(0.15f, RectTr, 1));
        yield return anim.DoAnimation();
        foreach (RectTransform child in GetComponentsInChildren<RectTransform>(true)) //optimisation oblige on ne calcule les layout qu'après
            LayoutRebuilder.MarkLayoutForRebuild(child);
    }

    /// <summary>
    /// Reverses OnOpen: hides the node and its parent in the 3D display, returns the map label to
    /// unique mode and destroys the card, swallowing any exception from Destroy.
    /// </summary>
    public IEnumerator OnClose()
    {
        BaseApplication.GetInstance().Disp3D.HideData(CurrentData);
        DataNode parentData = DataManager.GetInstance().GetNode(CurrentData.Url.Substring(0, CurrentData.Url.LastIndexOf('/')));
        if (parentData != null)
            BaseApplication.GetInstance().Disp3D.HideData(parentData);
        CurrentData.MapObject?.SetMode((int)POI.LabelMode.unique);
        try
        {
            Destroy(gameObject);
        }
        catch (System.Exception)
        {
        }
        yield break;
    }

    public void Select(DataNode pNode)
    {

    }

    public void Deselect(DataNode pNode)
    {

    }

    #region Resize Change
    /// <summary>
    /// Switches to the map layout or the full layout when targetSize exactly equals one of the
    /// manager's two sizes; any other size changes no layout. Borders are redrawn afterwards
    /// because the layouts change which tabs are visible, and the content fitters are refreshed.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        if (targetSize == VertikalMenuManager.sizeWithMap)
            yield return ResizeWithMap();
        else if (targetSize == VertikalMenuManager.sizeWithoutMap)
            yield return ResizeForFull();
        SetBorders(currentTab);
        GetComponent<ContentFitterRefresh>().RefreshContentFitters();
    }

    /// <summary>
    /// Full layout without the map: the tabs move down to y -750 while their content grows to 610
    /// high. At the same time the media view fades out, moves to the card root at y -220 and fades
    /// back in, and the media tab is hidden.
    /// </summary>
    private IEnumerator ResizeForFull()
    {
        SwitchMap.GetComponentInChildren<Text>().text = LanguageManager.GetValue("Vtk_SeeCarto");
        // The two media fades each take half of this duration, so the move, the resize and the
        // fade sequence all last 0.15 s and end together.
        float halfAnim = 0.15f;
        UIAnim_Group group = new UIAnim_Group();
        group.AddAnimation(new UIAnim_GoToPosition(halfAnim, tabs, new Vector3(0, -750, 0), InterpolationType.Lerp));
        UIAnim_Sequence seq = new UIAnim_Sequence();
        seq.AddAnimation(new UIAnim_ChangeAlphaGroup(halfAnim / 2, mediaView, 0.01f));
        seq.AddAnimation(new UIAnim_CallAction(() =>
        {
            mediaView.transform.SetParent(RectTr);
            mediaView.anchoredPosition3D = new Vector3(0, -220, 0);
            // If the media tab was showing, it has just lost its content, so the selection falls
            // back to tab 0.
            TabsButton[2].gameObject.SetActive(false);
            if (TabsContent[2].activeSelf)
                OnTabsButtonClick(0);
        }));
        seq.AddAnimation(new UIAnim_ChangeAlphaGroup(halfAnim / 2, mediaView, 1));
        group.AddAnimation(seq);
        group.AddAnimation(new UIAnim_ChangeSize(halfAnim, tabs.Find("TabsContent") as RectTransform, new Vector2(0, 610), InterpolationType.Lerp, 0, false, true));
        yield return group.DoAnimation();
    }

    /// <summary>
    /// Map layout: the tabs move up to y -210 with their content 540 high, and the media view moves
    /// into the third tab's content; that tab is shown only when the node has images.
    /// </summary>
    private IEnumerator ResizeWithMap()
    {
        SwitchMap.GetComponentInChildren<Text>().text = LanguageManager.GetValue("Vtk_SeeDetails");
        float halfAnim = 0.15f;
        UIAnim_Group group = new UIAnim_Group();
        group.AddAnimation(new UIAnim_GoToPosition(halfAnim, tabs, new Vector3(0, -210, 0), InterpolationType.Lerp));
        UIAnim_Sequence seq = new UIAnim_Sequence();
        seq.AddAnimation(new UIAnim_ChangeAlphaGroup(halfAnim / 2, mediaView, 0.01f));
        seq.AddAnimation(new UIAnim_CallAction(() =>
        {
            mediaView.transform.SetParent(TabsContent[2].transform);
            mediaView.anchoredPosition3D = Vector2.zero;
            TabsButton[2].gameObject.SetActive(mediasExists);
        }));
        seq.AddAnimation(new UIAnim_ChangeAlphaGroup(halfAnim / 2, mediaView, 1));
        group.AddAnimation(seq);
        group.AddAnimation(new UIAnim_ChangeSize(halfAnim, tabs.Find("TabsContent") as RectTransform, new Vector2(0, 540), InterpolationType.Lerp, 0, false, true));
        yield return group.DoAnimation();
    }
    #endregion

    #region language
    
    /// <summary>
    /// Sets every section title and button label from the language table with its text style; the
    /// switch button key follows the manager's current size, matching the label the resize layouts
    /// set.
    /// </summary>
    private void UpdateLanguages()
    {
        UpdateLanguage(PhoneBloc, "PhoneTitle", "Fiche_Phone", "Fiche_InfosTitle");
        UpdateLanguage(WebBloc, "WebTitle", "Fiche_Web", "Fiche_InfosTitle");
        UpdateLanguage(LanguagesBloc, "Title/LanguageTitle", "Fiche_Language", "Fiche_InfosTitle"); 
        UpdateLanguage(PricingBloc, "Pricing/PricingTitle", "FicheService_Prices", "Fiche_InfosTitle");
        UpdateLanguage(OpeningBloc, "Title/OpeningTitle", "FicheService_Opening", "Fiche_InfosTitle");
        UpdateLanguage(ServicesBloc, "Text", "FicheService_Service", "Fiche_ServiceEquipementTitle");
        UpdateLanguage(EquipmentBloc, "Text", "FicheService_Equipment", "Fiche_ServiceEquipementTitle");
        UpdateLanguage(WebButton.gameObject, "Text", "Vtk_FicheService_Website", "FicheList_buttons");
        string key = (BaseApplication.GetInstance().MenuMgr as VertikalMenuManager).CurrentSize == sizeWithMap
                                        ? "Vtk_SeeDetails"
                                        : "Vtk_SeeCarto";
        UpdateLanguage(SwitchMap.gameObject, "Text", key, "FicheList_buttons");
    }

    /// <summary>
    /// Finds the child text by its path under Obj and sets it to the translated value followed by "
    /// :".
    /// </summary>
    private void UpdateLanguage(GameObject Obj, string childTxt, string languageKey, string styleOnText)
    {
        Text txt = Obj.transform.Find(childTxt).GetComponent<Text>();
        txt.text = LanguageManager.GetValue(languageKey) + " :";
        Style.ApplyOnText(styleOnText, txt); //on est forcé de le remettre à chaque changement de texte pour le moment
    }
    
    #endregion
}
