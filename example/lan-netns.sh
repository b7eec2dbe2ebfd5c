#!/usr/bin/env bash
# Makes (up) or removes (down) two test hosts on this machine for LAN play, since host and client
# both bind the broadcast port: the network namespaces NAME-host (10.22.0.1) and NAME-client
# (10.22.0.2), joined by a veth pair on 10.22.0.0/24, whose broadcast address data/settings.cfg
# names. NAME defaults to ww2t. Needs root and iproute2.
#   example/lan-netns.sh up|down [NAME]
set -euo pipefail
name=${2:-ww2t}
case "$1" in
up)
	ip netns add "$name-host"
	ip netns add "$name-client"
	ip link add "$name-h" type veth peer name "$name-c"
	ip link set "$name-h" netns "$name-host"
	ip link set "$name-c" netns "$name-client"
	ip -n "$name-host" addr add 10.22.0.1/24 broadcast + dev "$name-h"
	ip -n "$name-client" addr add 10.22.0.2/24 broadcast + dev "$name-c"
	ip -n "$name-host" link set "$name-h" up
	ip -n "$name-client" link set "$name-c" up
	;;
down)
	# a namespace takes its end of the veth pair with it, and so the pair
	ip netns del "$name-host"
	ip netns del "$name-client"
	;;
esac
