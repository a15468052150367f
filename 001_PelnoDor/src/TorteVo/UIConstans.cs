namespace TorteVo
{
    public static class UIConstans
    {
        /// <summary>
        /// The value that progress bars count up to.
        /// </summary>
        public const int MaxProgress = 100;
    }
}
