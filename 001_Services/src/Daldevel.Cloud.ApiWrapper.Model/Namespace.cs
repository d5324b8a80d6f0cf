// The API models of this version of the server are imported by the program but none is used yet: the
// namespace is declared so that the imports resolve.
namespace Daldevel.Cloud.ApiWrapper.Model
{
}
