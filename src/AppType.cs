/// <summary>
/// Two app variants with no explicit values, so GooglePlay_iOsFree is 0 and Amazon_iOsFull is 1.
/// </summary>
public enum AppType {
GooglePlay_iOsFree,
Amazon_iOsFull
}
