public static class FacebookHelperClass
{
    // the picture's address from the Graph API answer {"data":{"url":"...", ...}}; null when the answer has none
    public static string DeserializePictureURLString(string rawResult)
    {
        JSONObjectProtostar url = JSONObjectProtostar.Create(rawResult)["data"]?["url"];
        return (url != null) ? url.str : null;
    }
}
