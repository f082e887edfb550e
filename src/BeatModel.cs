/*
 * Base for server data models, which LitJson's JsonMapper can turn back into JSON.
 */
using UnityEngine;
using LitJson;

public abstract class BeatModel
{
    public const char IdSeparator = ',';
    public const int NullId = 0;

    protected BeatModel()
    {
    }


    public string ToJsonString()
    {
        return JsonMapper.ToJson(this);
    }
}
