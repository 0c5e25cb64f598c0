/*
 * Parameterless callback; LoginHandler.InitCallback has this shape and follows FB.Init.
 */
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
