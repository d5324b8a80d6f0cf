#!/bin/sh
# Stands in for a client program (ssh, xfreerdp, openvpn ...): records its name and arguments.
echo "$(basename "$0") $*" >> "$RDM_CLIENT_LOG"
