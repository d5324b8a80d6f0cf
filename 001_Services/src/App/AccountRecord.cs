// An account found in a text (a keyword between colons) is the tag of an entry: the same type under the name
// the connection lookups use.
global using AccountRecord = App.ConnectionTag;
