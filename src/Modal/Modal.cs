/*
 * Declares a callback delegate in the Modal namespace that takes no parameters and returns void.
 */
namespace Modal
{
	public delegate void Callback();
}
