/*
 * Runs the lab's bottom navigation bar in either the lab scene or the map scene, as set by
 * isInLab. Tab buttons call ShowLabPage with an int page number. Outside the lab, this first loads
 * the lab scene and then shows the page. ShowMap asks for confirmation inside the lab before
 * loading the map scene. On the map, it hides the open location instead. The hardware back button
 * does the same as ShowMap.
 */
using System;
using System.Collections;
using UnityEngine;

public class LabBottomBar : MonoBehaviour, IHardwareBackable
{
    public bool isInLab;
    public LabPageChange[] pages;

    private void Awake()
    {
        HardwareBackHandler.Register(this);
    }

    private void OnDestroy()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        ShowMap();
    }

    private void LoadLabScene(Action callback)
    {
        // The coroutine is started through PersistentAnchor rather than on this bar, which belongs
        // to the scene being replaced.
        PersistentAnchor.StartCoroutineOnAnchor(Loading("LabUI", callback));
    }

    private void LoadMapScene(Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(Loading("MainUI", callback));
    }

    private IEnumerator Loading(string scene, Action callback)
    {
        // The callback runs only after the scene load has finished, so LabMenu.instance is set by
        // then.
        yield return LoadingHelper.Load(scene, null);
        if (callback != null)
        {
            callback();
        }
    }

    public void UpdatePage(ELabPage page)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].OnChange(page);
        }
    }

    public void ShowLabPage(int page)
    {
        // Outside the lab, the page is shown only after LabUI has loaded, by the LabMenu that
        // loading creates.
        if (!isInLab)
        {
            LoadLabScene(delegate
            {
                LabMenu.instance.ShowPage((ELabPage)page);
            });
            return;
        }
        UpdatePage((ELabPage)page);
        LabMenu.instance.ShowPage((ELabPage)page);
    }

    public void ShowMap()
    {
        if (isInLab)
        {
            // The map scene loads only if the player confirms the popup.
            PopupController.ShowMapQuestion(delegate
            {
                LoadMapScene(delegate
                {
                });
            });
        }
        else
        {
            HideLocations();
        }
    }

    public void HideLocations()
    {
        if (!isInLab)
        {
            // ShowMap and HideLocations call each other only in opposite branches of isInLab, so
            // the pair never loops.
            MenuMapController.instance.HideLocation();
        }
        else
        {
            ShowMap();
        }
    }

    public void ShowTablet()
    {
        PopupController.ShowTabletView();
    }
}
