// Stand-in of DOTween: the scripts import the namespace and call nothing in it.
namespace DG.Tweening
{
}
