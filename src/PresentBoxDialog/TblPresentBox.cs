/*
 * Serializable present record from the server that also acts as list node data. Its Type and
 * GetVolume are always 0 and its status is always 1. The PresentData property lazily splits the
 * item string on semicolons into reward entries and caches the result.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class TblPresentBox : INodeData
{
    public int id;
    public int type;
    public string title;
    public string description;
    public string item;
    public System.DateTime insertDatetime;

    List<PresentData> _presentData;

    public int Type
    {
        get
        {
            return 0;
        }
    }

    public int GetId
    {
        get
        {
            return id;
        }
    }

    public int GetVolume
    {
        get
        {
            return 0;
        }
    }

    public int GetStatus
    {
        get
        {
            return 1;
        }
    }

    /// <summary>
    /// Returns null without caching while item is null, so a later call parses again once item is
    /// set.
    /// </summary>
    public List<PresentData> PresentData
    {
        get
        {
            if (_presentData == null)
            {
                if(item == null)
                return null;
                _presentData = new List<PresentData>();
                // For example, "a;b;c" gives three PresentData built from "a", "b" and "c"; empty
                // pieces are kept.
                var splits = item.Split(new[] { ";", }, StringSplitOptions.None);
                for (int i = 0, max = splits.Length; i < max; i++)
                {
                    _presentData.Add(new PresentData(splits[i]));
                }
            }
            return _presentData;
        }
    }
}
