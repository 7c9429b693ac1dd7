/*
 * On Start, loads the saved options when Config.txt exists and keeps their resolution only if that
 * width and height appear in Screen.resolutions. Otherwise it picks a resolution and saves. Either
 * way it then applies everything with force set, so the resolution is set even when it already
 * matches.
 */
using UnityEngine;
using System.IO;
using System.Linq;

public class OptionsManager : MonoBehaviour {

    OptionsDB Optionsdb;

    void RecalculateResolution()
    {
        // The cost is the aspect-ratio error plus 10 per pixel of width away from 1920, so width
        // dominates. 1920x1080 scores about 0.0001, 1920x1200 about 0.18, and 1280x720 about 6400.
        Resolution[] resolutions = Screen.resolutions.OrderBy(r => Mathf.Abs((float)r.width / r.height - OptionsDB.BestAspectRatio)
                                                                           + 10 * Mathf.Abs(r.width - 1920)).ToArray();

        Optionsdb.Options.ResolutionWidth = resolutions[0].width;
        Optionsdb.Options.ResolutionHeight = resolutions[0].height;

        Optionsdb.Save();
    }

    void Start()
    {
        Optionsdb = FindObjectOfType<OptionsDB>();

        if (File.Exists(OptionsDB.ConfigFileName))
        {
            Optionsdb.Load();

            Resolution[] resolutions = Screen.resolutions;
            // Only width and height are compared, so a match at any refresh rate counts.
            int mode = resolutions.Count(r => r.width == Optionsdb.Options.ResolutionWidth && r.height == Optionsdb.Options.ResolutionHeight);
            if (mode == 0)
            {
                RecalculateResolution();
                Optionsdb.Save();
            }
        }
        else
        {
            //Config file doesn't exist, create one
            RecalculateResolution();

            Optionsdb.Save();
        }

        //Apply options loaded from file or assigned for the first time
        Optionsdb.ApplyOptions(true);
    }
}
