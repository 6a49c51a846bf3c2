namespace AlnoZa.AppFxApi
{
    public delegate void VoidIntDelegate(int value);

    public delegate void VoidDoubleDelegate(double value);
}
