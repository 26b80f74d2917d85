using System.Runtime.CompilerServices;

/*!
 * \brief VALVAZO package provides file transfer protocol as an extension to YCP instrument communication protocol.
 *
 * \defgroup VALVAZO_MASTER VALVAZO Master
 * 
 * Master side of the VALVAZO protocol.
 */
namespace CALDAREX.Valvazo
{
	/// <exclude/>
	class NamespaceDoc
	{
		public NamespaceDoc() { }
	}
}
