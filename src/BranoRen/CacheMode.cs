namespace BranoRen
{
    /// <summary>
    /// Values start at 1, so an unset field (0) matches none of these members.
    /// </summary>
    public enum CacheMode
    {
        Absolute = 1,   //绝对的失效时间
        Sliding = 2,    //游动的失效时间
        None = 3        //永久有效

    }
}
