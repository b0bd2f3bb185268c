// A plain stand-in for the maker's CommonInterfacesKit, which cannot be had.
namespace TELTATRO.CommonInterfacesKit
{
	public interface IUIUpdateConsumer
	{
		void InitiateUpdate();
	}

	public interface IFileInfoProvider
	{
	}
}
