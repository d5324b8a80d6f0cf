#!/bin/sh
# Stands in for a client program (ssh, xfreerdp, openvpn ...): records its name and arguments, then stays
# RDM_CLIENT_WAIT seconds (a session or VPN that runs until it is closed).
echo "$(basename "$0") $*" >> "$RDM_CLIENT_LOG"
[ -z "$RDM_CLIENT_WAIT" ] || exec sleep "$RDM_CLIENT_WAIT"
