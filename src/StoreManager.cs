/*
 * Declares StoreManager as a Singleton subclass that adds no members.
 */
using MisaFen;

public class StoreManager : Singleton<StoreManager>
{

}
